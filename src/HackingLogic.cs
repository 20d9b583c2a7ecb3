/*
 * Keeps a running record of the player's hacking actions and turns it into hacking costs and the
 * enemy's response strength. Record* methods bump counters and lists. Each
 * GetHackingProgressSpentOn* method turns one counter into a cost that grows geometrically by
 * HackingCostGrowthBase, and GetTotalHackingProgressSpent adds them all up.
 * GetTotalHackingAntagonism weighs that total against the progress earned from
 * AIProgressionLevelTotal, and the multiplier, roll-count and roll-table methods all build on its
 * result. State is saved and loaded as a comma-separated string and reset by
 * PerformClearEntireGameLogic. All arithmetic uses FInt, with a lookup table in place of a power
 * function.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Per-game counters live in instance fields of the single Instance. The logging buffer, the
/// spawned-types lookup, the debug flag and the growth base are static and shared.
/// </summary>
public class HackingLogic
{
    /// <summary>
    /// Shared log sink. Lines are appended only when EnableAdvancedLogging is on, and some of them
    /// also need debug_GetTotalHackingAntagonism. Within this class it is emptied only by
    /// PerformClearEntireGameLogic, so text builds up across calls until then.
    /// </summary>
    public static readonly ZenmevelCharacterBuffer temp_HackingResponseLoggingBuffer = new ZenmevelCharacterBuffer();

    #region Hacking
    /// <summary>
    /// The one instance. The constructor is private, so every caller goes through this field, and
    /// per-game state is reset in place rather than by making a new object.
    /// </summary>
    public static HackingLogic Instance = new HackingLogic();



    /// <summary>
    /// These were hard to calculate by hand, so we're using an approximation table of 
    /// the first 33 hundredths of ( x ^ 1.1 ) starting from 0 and going to 32.  
    /// We do some linear interpolation when values don't wind up exactly on these boundaries.
    /// </summary>
    private static int[] hackingExponentialFactorsByHundreds = new int[] {
       /*0*/0,
        /*1*/158,
        /*2*/340,
        /*3*/531,
        /*4*/728,
        /*5*/931,
        /*6*/1138,
        /*7*/1348,
        /*8*/1561,
        /*9*/1777,
        /*10*/1995,
        /*11*/2216,
        /*12*/2438,
        /*13*/2663,
        /*14*/2889,
        /*15*/3117,
        /*16*/3346,
        /*17*/3577,
        /*18*/3809,
        /*19*/4042,
        /*20*/4277,
        /*21*/4513,
        /*22*/4750,
        /*23*/4988,
        /*24*/5227,
        /*25*/5467,
        /*26*/5708,
        /*27*/5950,
        /*28*/6193,
        /*29*/6436,
        /*30*/6681,
        /*31*/6926,
        /*32*/7172,
    };
    #endregion

    #region DataAndSerialization
    /// <summary>
    /// Written as the first field of the save string. ReadStateFromString checks it against each
    /// threshold from 2 to 9 to decide which later fields are present, so any newly saved field
    /// needs a higher number and a matching gate.
    /// </summary>
    private const int CurrentSerializationVersion = 9;

    /// <summary>
    /// Private so that Instance stays the only object. All field values come from their
    /// initializers.
    /// </summary>
    private HackingLogic() { }
    /// <summary>
    /// Puts every counter, both lists, the transgression flag and the two static temp collections
    /// back to their starting state. It should run before ReadStateFromString, because that method
    /// appends to HackedConstructorTypes and DownloadedDesigns and does not clear them itself.
    /// </summary>
    public void PerformClearEntireGameLogic()
    {
        TotalNumberOfSuperTerminalTicks = 0;
        TotalAmountOfKnowledgeRaided = 0;
        TotalShipDesignHacks = 0;

        TotalFabricatorHacks = 0;
        TotalAdvancedConstructorHacks = 0;

        TotalDesignCorruptions = 0;
        TotalDesignDownloads = 0;

        TotalUnitSabotages = 0;

        TotalSensorHacks = 0;

        TotalBeaconHacks = 0;

        TotalExileSurveys = 0;

        PlayerHasTransgressedInTheForbiddenNumbers = false;
        HackedConstructorTypes.Clear();
        DownloadedDesigns.Clear();

        temp_HackingResponseLoggingBuffer.Clear();
        temp_HackingResponseTypesSpawned.Clear();
    }

    /// <summary>
    /// Grows by one per RecordSuperTerminalTick call. GetSuperterminalHackSpawnStrength uses it at
    /// 12 per tick, and GetHackingProgressSpentOnSuperterminalHacking uses it priced in blocks of
    /// 20 ticks.
    /// </summary>
    private int TotalNumberOfSuperTerminalTicks = 0;

    /// <summary>
    /// Running sum of the Amount values passed to RecordKnowledgeRaided. It is priced in blocks of
    /// 3000, with the last partial block prorated.
    /// </summary>
    private int TotalAmountOfKnowledgeRaided = 0;

    private int TotalShipDesignHacks = 0;

    /// <summary>
    /// Counts every fabricator hack, including repeated hacks of a type already in
    /// HackedConstructorTypes. Repeats therefore still raise the cost even though the list does not
    /// grow.
    /// </summary>
    private int TotalFabricatorHacks = 0;

    /// <summary>
    /// Like TotalFabricatorHacks, counts every call, so repeats of the same constructor type still
    /// add to the cost.
    /// </summary>
    private int TotalAdvancedConstructorHacks = 0;

    private int TotalDesignCorruptions = 0;

    /// <summary>
    /// Counts every download, including repeats of a ship type already present in
    /// DownloadedDesigns.
    /// </summary>
    private int TotalDesignDownloads = 0;

    private int TotalUnitSabotages = 0;

    private int TotalSensorHacks = 0;

    private int TotalBeaconHacks = 0;

    private int TotalExileSurveys = 0;

    /// <summary>
    /// Distinct types hacked through either RecordFabricatorHack or RecordAdvancedConstructorHack.
    /// Both methods check Contains first, so each type appears at most once when added through
    /// them.
    /// </summary>
    public readonly List<ForegroundObjectType> HackedConstructorTypes = new List<ForegroundObjectType>();

    /// <summary>
    /// Distinct ship types passed to RecordDesignDownload, each added at most once through that
    /// method.
    /// </summary>
    public readonly List<ShipType> DownloadedDesigns = new List<ShipType>();

    /// <summary>
    /// Set inside GetTotalHackingAntagonism when a sim call sees hacking progress below -9000. It
    /// is saved with the game, and it makes CheckForPunishTheNumericTransgressor queue a ship. This
    /// class clears it only in PerformClearEntireGameLogic.
    /// </summary>
    public bool PlayerHasTransgressedInTheForbiddenNumbers = false;

    /// <summary>
    /// Appends the version, then each field with a leading comma, in the exact order
    /// ReadStateFromString consumes them. With all counters at zero and empty lists, the output is
    /// the version, five zeros, a zero list count, the WriteBool text, six zeros and a final zero
    /// list count.
    /// </summary>
    public void SerializeStateToStringBuilder( System.Text.StringBuilder Builder )
    {
        Builder.Append( CurrentSerializationVersion );

        Builder.Append( ',' ).Append( TotalNumberOfSuperTerminalTicks );
        Builder.Append( ',' ).Append( TotalAmountOfKnowledgeRaided );
        Builder.Append( ',' ).Append( TotalShipDesignHacks );

        Builder.Append( ',' ).Append( TotalFabricatorHacks );
        Builder.Append( ',' ).Append( TotalAdvancedConstructorHacks );

        // Lists are written as a count followed by that many enum values cast to int, so the
        // reader knows how many fields to consume before the next counter.
        Builder.Append( ',' ).Append( HackedConstructorTypes.Count );
        for ( int i = 0; i < HackedConstructorTypes.Count; i++ )
            Builder.Append( ',' ).Append( (int)HackedConstructorTypes[i] );

        // Written through Configuration.WriteBool so that Configuration.ReadBool on load can parse
        // the same text.
        Builder.Append( ',' ).Append( Configuration.WriteBool( PlayerHasTransgressedInTheForbiddenNumbers ) );

        Builder.Append( ',' ).Append( TotalDesignCorruptions );
        Builder.Append( ',' ).Append( TotalDesignDownloads );
        Builder.Append( ',' ).Append( TotalUnitSabotages );
        Builder.Append( ',' ).Append( TotalSensorHacks );
        Builder.Append( ',' ).Append( TotalBeaconHacks );
        Builder.Append( ',' ).Append( TotalExileSurveys );

        // The downloaded-designs list comes last, after the beacon and exile counters. The reader
        // has to keep this same position.
        Builder.Append( ',' ).Append( DownloadedDesigns.Count );
        for ( int i = 0; i < DownloadedDesigns.Count; i++ )
            Builder.Append( ',' ).Append( (int)DownloadedDesigns[i] );
    }
    /// <summary>
    /// Parses a string produced by SerializeStateToStringBuilder. Fields gated by a version higher
    /// than the saved one are not read and keep their current values. For a version 1 string only
    /// the first four fields are used. A string with fewer fields than its version implies throws
    /// IndexOutOfRangeException, and a non-numeric field makes Convert.ToInt32 throw.
    /// </summary>
    public void ReadStateFromString( string SerializedString )
    {
        // The data holds only integers and the WriteBool text, so a plain comma split yields one
        // entry per field.
        string[] splitString = SerializedString.Split( ',' );

        int Version = Convert.ToInt32( splitString[0] );

        TotalNumberOfSuperTerminalTicks = Convert.ToInt32( splitString[1] );
        TotalAmountOfKnowledgeRaided = Convert.ToInt32( splitString[2] );
        TotalShipDesignHacks = Convert.ToInt32( splitString[3] );

        // From here on, a running cursor is used instead of fixed indexes, because the list counts
        // make every later position depend on the data.
        int i = 4;
        if ( Version >= 2 )
        {
            TotalFabricatorHacks = Convert.ToInt32( splitString[i++] );
            TotalAdvancedConstructorHacks = Convert.ToInt32( splitString[i++] );

            int HackedConstructorCount = Convert.ToInt32( splitString[i++] );
            // Adds onto whatever the list already holds, so loading without clearing first would
            // keep earlier entries.
            for ( int j = 0; j < HackedConstructorCount; j++ )
                HackedConstructorTypes.Add( (ForegroundObjectType)Convert.ToInt32( splitString[i++] ) );
        }

        if ( Version >= 3 )
            PlayerHasTransgressedInTheForbiddenNumbers = Configuration.ReadBool( splitString[i++] );

        if ( Version >= 4 )
        {
            TotalDesignCorruptions = Convert.ToInt32( splitString[i++] );
            TotalDesignDownloads = Convert.ToInt32( splitString[i++] );
        }

        if ( Version >= 5 )
            TotalUnitSabotages = Convert.ToInt32( splitString[i++] );

        if ( Version >= 6 )
            TotalSensorHacks = Convert.ToInt32( splitString[i++] );

        if ( Version >= 8 )
            TotalBeaconHacks = Convert.ToInt32( splitString[i++] );

        if ( Version >= 9 )
            TotalExileSurveys = Convert.ToInt32( splitString[i++] );

        // Checked after the version 8 and 9 gates because the writer appends the designs list
        // after the beacon and exile counters. For a version 9 string this list is read last.
        if ( Version >= 7 )
        {
            int DownloadedDesignCount = Convert.ToInt32( splitString[i++] );
            for ( int j = 0; j < DownloadedDesignCount; j++ )
                DownloadedDesigns.Add( (ShipType)Convert.ToInt32( splitString[i++] ) );
        }
    }
    #endregion

    #region LogicForPlayer 
    public void PerformPerGameSecondMainThreadLogic() {
		//do nothing right now
	}

    public void CheckForAlertsToAdd(List<IncomingWaveInfo> AlertList)
    {
    }

    /// <summary>
    /// Each call adds one tick. Cost grows per block of 20 ticks, while spawn strength grows per
    /// tick.
    /// </summary>
    public void RecordSuperTerminalTick()
    {
        TotalNumberOfSuperTerminalTicks++;
    }

    public void RecordKnowledgeRaided( int Amount )
    {
        TotalAmountOfKnowledgeRaided += Amount;
    }

    public void RecordShipDesignHack()
    {
        TotalShipDesignHacks++;
    }

    /// <summary>
    /// Counts the hack and records the type once. The count feeds
    /// GetHackingProgressSpentOnFabricatorHacking, and the type list is shared with advanced
    /// constructor hacks.
    /// </summary>
    public void RecordFabricatorHack( ForegroundObjectType FabricatorType )
    {
        TotalFabricatorHacks++;

        if ( !HackedConstructorTypes.Contains( FabricatorType ) )
            HackedConstructorTypes.Add( FabricatorType );
    }
    public void RecordAdvancedConstructorHack( ForegroundObjectType AdvancedConstructorType )
    {
        TotalAdvancedConstructorHacks++;

        if ( !HackedConstructorTypes.Contains( AdvancedConstructorType ) )
            HackedConstructorTypes.Add( AdvancedConstructorType );
    }

    public void RecordDesignCorruption()
    {
        TotalDesignCorruptions++;
    }
    /// <summary>
    /// The order of the two steps does not matter here. The type is stored once, while the counter
    /// rises on every call.
    /// </summary>
    public void RecordDesignDownload( ShipType BonusShipType )
    {
        if ( !DownloadedDesigns.Contains( BonusShipType ) )
            DownloadedDesigns.Add( BonusShipType );

        TotalDesignDownloads++;
    }

    public void RecordUnitSabotage()
    {
        TotalUnitSabotages++;
    }

    public void RecordSensorHack()
    {
        TotalSensorHacks++;
    }

    public void RecordBeaconHack()
    {
        TotalBeaconHacks++;
    }

    public void RecordExileSurvey()
    {
        TotalExileSurveys++;
    }
    #endregion

    #region LogicForEnemy
    /// <summary>
    /// Static switch that lets the detailed steps of GetTotalHackingAntagonism and its helpers
    /// reach the log. Only GetMultiplierForKnowledgeRaidSpawns and
    /// GetMultiplierForSuperterminalHackSpawns set it, and each resets it right after its call, so
    /// other callers do not log those steps.
    /// </summary>
    static bool debug_GetTotalHackingAntagonism = false;

    /// <summary>
    /// Starts from total progress spent. Above 100 it swaps in a curved formula that also subtracts
    /// progress earned. It then adjusts for negative hacking progress depending on
    /// IsForPostResponse, and floors at 10. The result is at least 10 on every path; the -9000 case
    /// returns exactly 9000.
    /// </summary>
    public int GetTotalHackingAntagonism( bool IsFromSim, bool IsForPostResponse )
    {
        FInt BaseHackingAntagonism = GetTotalHackingProgressSpent( IsFromSim );
        if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
        {
            temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "BaseHackingAntagonism = GetTotalHackingProgressSpent() = " ).Add( BaseHackingAntagonism.ReadableString );
        }

        // Spent progress up to this value counts one for one as antagonism. Only spending above it
        // goes through the table-based curve.
        FInt linearityThreshold = (FInt)100;
        if ( BaseHackingAntagonism > linearityThreshold )
        {
            if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
            {
                temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "since hacking spent > " ).Add( linearityThreshold.IntValue ).Add( ", applying alternate formula to part above that" );
            }
            // Starts the curved formula at twice the threshold, before earned progress is
            // subtracted and the curve term is added.
            FInt alternateResult = linearityThreshold * 2;
            if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
            {
                temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "alternateResult = linearityThreshold * 2 = " ).Add( alternateResult.ReadableString );
            }

            // Earned progress lowers the curved result, so the same spending produces less
            // antagonism once more progress has been earned.
            alternateResult -= GetHackingProgressEarned( IsFromSim );
            if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
            {
                temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "alternateResult -= Total_hacking_earned = " ).Add( alternateResult.ReadableString );
            }

            FInt partOverLinearityThreshold = BaseHackingAntagonism - linearityThreshold;
            if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
            {
                temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "partOverLinearityThreshold = hackingSpent - linearityThreshold = " ).Add( partOverLinearityThreshold.ReadableString );
            }

            // Splits the excess into whole hundreds (the table index) and the fractional part used
            // for interpolation. An excess of 150 gives wholeFloor 1 and a decimal part of about
            // 0.5.
            int wholeFloor = (partOverLinearityThreshold / 100).IntValue;
            FInt decimalPart = ( partOverLinearityThreshold / 100 ) - wholeFloor;

            // Clamps to the last table entry, so any excess of 3200 or more reads 7172 with no
            // further growth from this term.
            int mainCheckIndex = Math.Min( wholeFloor, hackingExponentialFactorsByHundreds.Length - 1 );
            int startResult = hackingExponentialFactorsByHundreds[mainCheckIndex];


            int exponentialFactor = startResult;
            if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
            {
                temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add("now approximating partOverLinearityThreshold ^ 1.1 without using floating point (since that's non-deterministic between platforms and thus forbidden due to MP sync)");
            }
            // At the last entry there is no next value to interpolate toward, so the clamped table
            // value is used as it is.
            if ( mainCheckIndex >= hackingExponentialFactorsByHundreds.Length - 1 )
            {
                //already max value, can't do any better
                if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
                {
                    temp_HackingResponseLoggingBuffer.Add( Environment.NewLine )
                        .Add( "but since it's over the highest value we have an approximation for (" )
                        .Add( ( hackingExponentialFactorsByHundreds.Length - 1 ) * 100 )
                        .Add( "), just using the highest approximation," )
                        .Add( Environment.NewLine )
                        .Add( "so exponentialFactor = " )
                        .Add( exponentialFactor );
                }
            }
            else
            {
                int subsequentResult = hackingExponentialFactorsByHundreds[mainCheckIndex + 1];
                // Linear interpolation between neighbouring entries. For an excess of 150: 158 +
                // (340 - 158) * 0.5 gives about 249. With 50 earned, the alternate result becomes
                // 200 - 50 + 249 = 399.
                exponentialFactor += ( ( subsequentResult - exponentialFactor ) * decimalPart ).IntValue;

                if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
                {
                    temp_HackingResponseLoggingBuffer.Add( Environment.NewLine )
                        .Add( "the approximation for " )
                        .Add( wholeFloor * 100 )
                        .Add( " is " )
                        .Add( startResult )
                        .Add( " and the approximation for " )
                        .Add( ( wholeFloor + 1 ) * 100 )
                        .Add( " is " )
                        .Add( subsequentResult )
                        .Add( Environment.NewLine )
                        .Add( "so exponentialFactor = the linear interpolation = " )
                        .Add( exponentialFactor );
                }
            }


            alternateResult += exponentialFactor;
            if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
            {
                temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "alternateResult += exponentialFactor = " ).Add( alternateResult.ReadableString );
            }

            // Lower bound on the curved result, equal to the threshold plus a tenth of the excess.
            // With an excess of 150 this is 115, so a large earned value cannot pull antagonism
            // below that.
            FInt minimumResult = linearityThreshold + ( ( partOverLinearityThreshold ) / 10 );
            if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
            {
                temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "minimumResult = linearityThreshold + ( ( hackingSpent - linearityThreshold ) / 10 ) = " ).Add( minimumResult.ReadableString );
            }

            if ( alternateResult < minimumResult )
                alternateResult = minimumResult;

            BaseHackingAntagonism = alternateResult;
            if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
            {
                temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "BaseHackingAntagonism = Max(alternateResult,minimumResult) = " ).Add( BaseHackingAntagonism.ReadableString );
            }
        }

        // Earned minus spent. Negative values show the player has spent more than earned, and the
        // two branches below treat that differently.
        FInt hackingProgress = GetHackingProgressResourceValue( IsFromSim );
        if ( !IsForPostResponse )
        {
            // Extreme debt short-circuits the whole calculation, skipping the multiplier and the
            // floor of 10 below.
            if ( hackingProgress < (FInt)(-9000) )
            {
                hackingProgress = (FInt)(-9000);
                if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
                {
                    temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "Sigh.  HaP is Under Negative Nine Thousand?!? This is going to get arithmetically out of hand.  You will pay for this!  Returning 9000." );
                }
                // Only sim calls set the flag, so display or estimate calls made with IsFromSim
                // false can reach this branch without any lasting effect.
                if ( IsFromSim )
                    PlayerHasTransgressedInTheForbiddenNumbers = true;
                return 9000;
            }
            else if ( hackingProgress < Mat.Zero )
            {
                // The debt scales antagonism up by one plus a tenth of the debt. A progress value
                // of -20 gives a multiplier of 3, so a base of 150 becomes 450.
                FInt negativeHackingProgressMultiplier = Mat.One + ( ( Mat.Zero - hackingProgress ) / 10 );
                if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
                {
                    temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "negativeHackingProgressMultiplier = Mat.One + ( (-HackingProgress) / 10 ) = " ).Add( negativeHackingProgressMultiplier.ReadableString );
                }
                BaseHackingAntagonism *= negativeHackingProgressMultiplier;
                if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
                {
                    temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "BaseHackingAntagonism = BaseHackingAntagonism * negativeHackingProgressMultiplier = " ).Add( BaseHackingAntagonism.ReadableString );
                }
            }
        }
        else
        {
            // For a post-response, a negative progress is added instead of multiplied, which
            // lowers antagonism. A base of 150 with progress -30 becomes 120, and the floor of 10
            // below still applies.
            if ( hackingProgress < 0 )
            {
                //we do it this way so that someone doing the simul-hack thing right before a wild roll doesn't just ruin everything
                //since while they might get to -9000 for one moment, they typically won't actually stay there
                BaseHackingAntagonism += hackingProgress;
                if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
                {
                    temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "since this is a post-response and HaP is actually negative, show some mercy in case they just simul-hacked their way into the negative thousands: BaseHackingAntagonism += hackingProgress = " ).Add( BaseHackingAntagonism.ReadableString );
                }
            }
        }

        // Minimum antagonism of 10 on every path except the -9000 early return.
        if ( BaseHackingAntagonism < (FInt)10 )
        {
            BaseHackingAntagonism = (FInt)10;
            if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
            {
                temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "BaseHackingAntagonism = Max(10,BaseHackingAntagonism) = " ).Add( BaseHackingAntagonism.ReadableString );
            }
        }

        int Result = BaseHackingAntagonism.IntValue;

        return Result;
    }

    /// <summary>
    /// Maps antagonism to a level from 1 to 7, always using the non-post-response value. An
    /// antagonism of 250 falls under 300 and gives level 4, and 625 or more gives level 7.
    /// </summary>
    public int GetDescriptorOrdinalForHackingAntagonism( bool IsFromSim )
    {
        int totalHackingAntagonism = GetTotalHackingAntagonism( IsFromSim, false );
        int currentHackingAntagonismDescriptor = 1;
        if ( totalHackingAntagonism < 40 )
            currentHackingAntagonismDescriptor = 1;
        else if ( totalHackingAntagonism < 100 )
            currentHackingAntagonismDescriptor = 2;
        else if ( totalHackingAntagonism < 200 )
            currentHackingAntagonismDescriptor = 3;
        else if ( totalHackingAntagonism < 300 )
            currentHackingAntagonismDescriptor = 4;
        else if ( totalHackingAntagonism < 400 )
            currentHackingAntagonismDescriptor = 5;
        else if ( totalHackingAntagonism < 625 )
            currentHackingAntagonismDescriptor = 6;
        else
            currentHackingAntagonismDescriptor = 7;
        return currentHackingAntagonismDescriptor;
    }

    /// <summary>
    /// Returns 1 at or below 100 antagonism. Above that it adds one for each extra 200, so 300
    /// gives 2 and 500 gives 3.
    /// </summary>
    public FInt GetMultiplierForKnowledgeRaidSpawns( bool IsFromSim, bool IsForPostResponse)
    {
        FInt multiplierForKnowledgeRaidResponseSpawn = Mat.One;
        if ( Game.Instance.GameSettings.EnableAdvancedLogging )
        {
            temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "multiplierForSabotageResponseSpawn = 1 = " ).Add( multiplierForKnowledgeRaidResponseSpawn.ReadableString );
        }

        // Enables detailed logging only for this one antagonism call. Both lines must stay paired
        // around the call so that other callers stay quiet.
        debug_GetTotalHackingAntagonism = true;
        int totalHackingAntagonism = GetTotalHackingAntagonism( IsFromSim, IsForPostResponse );
        debug_GetTotalHackingAntagonism = false;
        if ( totalHackingAntagonism > 100 )
        {
            multiplierForKnowledgeRaidResponseSpawn += (FInt)( totalHackingAntagonism - 100 ) / (FInt)200;
            if ( Game.Instance.GameSettings.EnableAdvancedLogging )
            {
                temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "since totalAntagonism > 100, multiplierForSabotageResponseSpawn += ( totalAntagonism - 100 ) / 200 = " ).Add( multiplierForKnowledgeRaidResponseSpawn.ReadableString );
            }
        }

        return multiplierForKnowledgeRaidResponseSpawn;
    }

    /// <summary>
    /// One roll per 50 antagonism, truncated and capped at 100. An antagonism of 10 gives 0 rolls,
    /// 250 gives 5, and 5000 or more gives the cap.
    /// </summary>
    public int GetMaxNumberOfRollsForKnowledgeRaidingSpawn( Player ForPlayer, bool IsFromSim, bool IsForPostResponse)
    {
        int Result = 0;

        int totalHackingAntagonism = GetTotalHackingAntagonism( IsFromSim, IsForPostResponse );
        Result += totalHackingAntagonism / 50;

        if ( Game.Instance.GameSettings.EnableAdvancedLogging )
            temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "maximumNumberOfWildRolls = 1 + (totalHackingAntagonism/50) = " ).Add( Result );

        if ( Result > 100 )
        {
            Result = 100;
            if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "maximumNumberOfWildRolls = min(100,maximumNumberOfWildRolls) = " ).Add( Result );
        }

        return Result;
    }

    /// <summary>
    /// Draws one roll from 1 to 100 and maps it to a fixed band: 15 innocuous, 10 that depend on
    /// the cheese flags, then bands of 15, 10, 10, 10, 5, 6, 1, 5, a 6-wide band that rolls again,
    /// then 2, 2, 1 and 2. With neither cheese flag set, rolls 16 to 25 are also innocuous.
    /// </summary>
    public Hacking_WildRollResultType GetKnowledgeRaidingSpawnRollResultType( bool IsFromSim, MersenneTwister RandomToUse, bool TackleOrBladeCheeseDetected, bool EngineDamageCheeseDetected )
    {
        int roll = RandomToUse.NextWithInclusiveUpperBound(1, 100);

        if ( roll <= 15 )
            return Hacking_WildRollResultType.InnocuousRoll;
        else if ( roll <= 25 )
        {
            if ( TackleOrBladeCheeseDetected )
                return Hacking_WildRollResultType.SwitchToGravityGuardianSpawn;
            else if ( EngineDamageCheeseDetected )
                return Hacking_WildRollResultType.SwitchToCombatGuardianSpawn;
            else
                return Hacking_WildRollResultType.InnocuousRoll;
        }
        else if ( roll <= 40 )
            return Hacking_WildRollResultType.ShortRangeWarpJump;
        else if ( roll <= 50 )
            return Hacking_WildRollResultType.PickNeighboringAIPlanet;
        else if ( roll <= 60 )
            return Hacking_WildRollResultType.AddStrength_PreRollStrengthTimesOne;
        else if ( roll <= 70 )
            return Hacking_WildRollResultType.AddStrength_PreRollStrengthTimesTwo;
        else if ( roll <= 75 )
            return Hacking_WildRollResultType.SwitchToZombieGuardianSpawn;
        else if ( roll <= 81 )
            return Hacking_WildRollResultType.SwitchToRaidStarshipSpawn;
        else if ( roll <= 82 )
            return Hacking_WildRollResultType.TachyonPulse;
        else if ( roll <= 87 )
            return Hacking_WildRollResultType.AddStrength_PreRollStrengthTimesThree;
        else if ( roll <= 93 )
        {
            // The second roll must be at most ten times the level to trigger anything; above that
            // it switches back to a normal spawn. At level 4, 1 to 25 gives TriggerWaveOnPlanet,
            // 26 to 40 gives TriggerNormalWave, and higher rolls switch back.
            int roll2 = RandomToUse.NextWithInclusiveUpperBound(1, 100);
            int currentHackingLevel = GetDescriptorOrdinalForHackingAntagonism( IsFromSim );

            if ( roll2 > currentHackingLevel * 10 )
                return Hacking_WildRollResultType.SwitchBackToNormalSpawn;
            else if ( currentHackingLevel <= 1 )
                return Hacking_WildRollResultType.TriggerWaveOnPlanet;
            else if ( currentHackingLevel <= 2 )
            {
                if ( roll2 <= 50 )
                    return Hacking_WildRollResultType.TriggerWaveOnPlanet;
                else
                    return Hacking_WildRollResultType.TriggerNormalWave;
            }
            else if ( currentHackingLevel <= 3 )
            {
                if ( roll2 <= 35 )
                    return Hacking_WildRollResultType.TriggerWaveOnPlanet;
                else if ( roll2 <= 70 )
                    return Hacking_WildRollResultType.TriggerNormalWave;
                else
                    return Hacking_WildRollResultType.TriggerCounterWave;
            }
            else if ( currentHackingLevel <= 4 )
            {
                if ( roll2 <= 25 )
                    return Hacking_WildRollResultType.TriggerWaveOnPlanet;
                else if ( roll2 <= 50 )
                    return Hacking_WildRollResultType.TriggerNormalWave;
                else if ( roll2 <= 75 )
                    return Hacking_WildRollResultType.TriggerCounterWave;
                else
                    return Hacking_WildRollResultType.TriggerMiniExo;
            }
            else if ( currentHackingLevel <= 5 )
            {
                if ( roll2 <= 25 )
                    return Hacking_WildRollResultType.TriggerWaveOnPlanet;
                else if ( roll2 <= 50 )
                    return Hacking_WildRollResultType.TriggerNormalWave;
                else if ( roll2 <= 75 )
                    return Hacking_WildRollResultType.TriggerCounterWave;
                else
                    return Hacking_WildRollResultType.TriggerMiniExo;
            }
            else if ( currentHackingLevel <= 6 )
            {
                if ( roll2 <= 15 )
                    return Hacking_WildRollResultType.TriggerWaveOnPlanet;
                else if ( roll2 <= 30 )
                    return Hacking_WildRollResultType.TriggerNormalWave;
                else if ( roll2 <= 45 )
                    return Hacking_WildRollResultType.TriggerCounterWave;
                else if ( roll2 <= 70 )
                    return Hacking_WildRollResultType.TriggerMiniExo;
                else if ( roll2 <= 90 )
                    return Hacking_WildRollResultType.TriggerExo;
                else
                    return Hacking_WildRollResultType.TriggerEMPPulse;
            }
            else
            {
                if ( roll2 <= 10 )
                    return Hacking_WildRollResultType.TriggerWaveOnPlanet;
                else if ( roll2 <= 20 )
                    return Hacking_WildRollResultType.TriggerNormalWave;
                else if ( roll2 <= 30 )
                    return Hacking_WildRollResultType.TriggerCounterWave;
                else if ( roll2 <= 50 )
                    return Hacking_WildRollResultType.TriggerMiniExo;
                else if ( roll2 <= 80 )
                    return Hacking_WildRollResultType.TriggerExo;
                else
                    return Hacking_WildRollResultType.TriggerEMPPulse;
            }
        }
        else if ( roll <= 95 )
            return Hacking_WildRollResultType.SwitchToGravityGuardianSpawn;
        else if ( roll <= 97 )
            return Hacking_WildRollResultType.SwitchToCombatGuardianSpawn;
        else if ( roll <= 98 )
            return Hacking_WildRollResultType.SwitchToSniperGuardianSpawn;
        else
            return Hacking_WildRollResultType.QueueAnotherSpawnAfterThisOne;
    }

    /// <summary>
    /// Strength is 12 per superterminal tick, scaled by the difficulty modifier and then by the
    /// antagonism multiplier. With 10 ticks it starts at 120 before either scaling. Log lines are
    /// written only for sim calls.
    /// </summary>
    public FInt GetSuperterminalHackSpawnStrength( bool IsFromSim, bool IsPostResponse )
    {
        FInt spawnStrength = (FInt)TotalNumberOfSuperTerminalTicks * 12;
        if ( Game.Instance.GameSettings.EnableAdvancedLogging & IsFromSim )
        {
            temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "spawnStrength = TotalNumberOfSuperTerminalTicks * 4 = " ).Add( spawnStrength.ReadableString );
        }
        spawnStrength *= Game.Instance.Options.GetDifficultyCausedSpecialDifficultyModifier( true );
        if ( Game.Instance.GameSettings.EnableAdvancedLogging & IsFromSim )
        {
            temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "spawnStrength *= Game.Instance.Options.GetDifficultyCausedSpecialDifficultyModifier() = " ).Add( spawnStrength.ReadableString );
        }

        // Gets the antagonism-based factor, which is always at least 1.05 because antagonism never
        // falls below 10.
        FInt multiplierForSuperterminalHackResponseSpawn = Instance.GetMultiplierForSuperterminalHackSpawns( true, IsPostResponse );
        spawnStrength *= multiplierForSuperterminalHackResponseSpawn;
        if ( Game.Instance.GameSettings.EnableAdvancedLogging & IsFromSim )
        {
            temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "spawnStrength *= multiplierForSuperterminalHackResponseSpawn = " ).Add( spawnStrength.ReadableString );
        }

        return spawnStrength;
    }

    /// <summary>
    /// Returns one plus antagonism divided by 200, with no threshold. An antagonism of 100 gives
    /// 1.5 and 400 gives 3. The debug flag is raised around the antagonism call so its steps reach
    /// the log.
    /// </summary>
    public FInt GetMultiplierForSuperterminalHackSpawns( bool IsFromSim, bool IsForPostResponse )
    {
        FInt multiplierForSuperterminalHackResponseSpawn = Mat.One;
        debug_GetTotalHackingAntagonism = true;
        int totalAntagonism = GetTotalHackingAntagonism( IsFromSim, IsForPostResponse );
        debug_GetTotalHackingAntagonism = false;
        multiplierForSuperterminalHackResponseSpawn += (FInt)totalAntagonism / (FInt)200;
        if ( Game.Instance.GameSettings.EnableAdvancedLogging )
            temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "multiplierForSuperterminalHackResponseSpawn = 1 + (totalHackingAntagonism/200) = " ).Add( multiplierForSuperterminalHackResponseSpawn.ReadableString );

        return multiplierForSuperterminalHackResponseSpawn;
    }

    /// <summary>
    /// One roll plus one per full 100 antagonism, capped at 100. An antagonism of 250 gives 3
    /// rolls, and since antagonism is at least 10, the result is at least 1.
    /// </summary>
    public int GetMaxNumberOfRollsForSuperterminalHackSpawn( bool IsFromSim, bool IsForPostResponse )
    {
        int maximumNumberOfWildRollsForSuperterminalHackSpawn = 1;
        int totalAntagonism = GetTotalHackingAntagonism( IsFromSim, IsForPostResponse );
        maximumNumberOfWildRollsForSuperterminalHackSpawn += totalAntagonism / 100;
        if ( Game.Instance.GameSettings.EnableAdvancedLogging )
            temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "maximumNumberOfWildRollsForSuperterminalHackSpawn = 1 + (totalHackingAntagonism/100) = " ).Add( maximumNumberOfWildRollsForSuperterminalHackSpawn );

        if ( maximumNumberOfWildRollsForSuperterminalHackSpawn > 100 )
        {
            maximumNumberOfWildRollsForSuperterminalHackSpawn = 100;
            if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "maximumNumberOfWildRollsForSuperterminalHackSpawn = min(100,maximumNumberOfWildRollsForSuperterminalHackSpawn) = " ).Add( maximumNumberOfWildRollsForSuperterminalHackSpawn );
        }

        return maximumNumberOfWildRollsForSuperterminalHackSpawn;
    }

    /// <summary>
    /// Of the 100 possible rolls, 51 to 65 give a short-range warp jump and 66 to 75 a
    /// superterminal surge. All other rolls, 75 in total, are innocuous.
    /// </summary>
    public Hacking_WildRollResultType GetSuperterminalHackSpawnRollResultType( MersenneTwister RandomToUse, bool IsFromSim )
    {
        int roll = RandomToUse.NextWithInclusiveUpperBound( 1, 100 );

        if ( roll <= 50 )
            return Hacking_WildRollResultType.InnocuousRoll;
        else if ( roll <= 65 )
            return Hacking_WildRollResultType.ShortRangeWarpJump;
        else if ( roll <= 75 )
            return Hacking_WildRollResultType.SuperterminalSurge;
        else if ( roll <= 80 )
            return Hacking_WildRollResultType.InnocuousRoll;
        else if ( roll <= 85 )
            return Hacking_WildRollResultType.InnocuousRoll;
        else
            return Hacking_WildRollResultType.InnocuousRoll;
    }



    /// <summary>
    /// Earned minus spent, so it goes negative once spending exceeds AIProgressionLevelTotal.
    /// GetTotalHackingAntagonism branches on that sign.
    /// </summary>
    public FInt GetHackingProgressResourceValue( bool IsFromSim)
    {
        return GetHackingProgressEarned(IsFromSim) - GetTotalHackingProgressSpent( IsFromSim );
    }

    /// <summary>
    /// Sum of all eleven per-category costs. Each is recomputed from its counter on every call, so
    /// nothing is cached and any new category needs to be added here.
    /// </summary>
    private FInt GetTotalHackingProgressSpent( bool IsFromSim)
    {
        FInt totalHackingCost = Mat.Zero;

        totalHackingCost += GetHackingProgressSpentOnShipDesignHacking(IsFromSim);
        totalHackingCost += GetHackingProgressSpentOnKnowledgeHacking( IsFromSim );
        totalHackingCost += GetHackingProgressSpentOnSuperterminalHacking( IsFromSim );
        totalHackingCost += GetHackingProgressSpentOnFabricatorHacking( IsFromSim );
        totalHackingCost += GetHackingProgressSpentOnAdvancedConstructorHacking( IsFromSim );
        totalHackingCost += GetHackingProgressSpentOnDesignCorruption( IsFromSim );
        totalHackingCost += GetHackingProgressSpentOnDesignDownloading( IsFromSim );
        totalHackingCost += GetHackingProgressSpentOnUnitSabotage( IsFromSim );
        totalHackingCost += GetHackingProgressSpentOnSensorHacks( IsFromSim );
        totalHackingCost += GetHackingProgressSpentOnBeaconHacks( IsFromSim );
        totalHackingCost += GetHackingProgressSpentOnExileSurveys( IsFromSim );

        return totalHackingCost;
    }


    /// <summary>
    /// Takes AIProgressionLevelTotal from the player at index PlayerIndex.Player8, whatever
    /// IsFromSim is set to.
    /// </summary>
    public FInt GetHackingProgressEarned( bool IsFromSim )
    {
        FInt Result = (FInt)Game.Instance.players[(int)PlayerIndex.Player8].AIProgressionLevelTotal;

        if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
        {
            temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "HackingProgressEarned = AIProgressionLevelTotal = " ).Add( Result.ReadableString );
        }

        return Result;
    }

    #region ShipDesignHacking
    /// <summary>
    /// Geometric series with a first cost of 35 and growth factor g: n hacks cost 35(1 + g + … +
    /// g^(n-1)), so three hacks cost 35 + 35g + 35g².
    /// </summary>
    public FInt GetHackingProgressSpentOnShipDesignHacking( bool IsFromSim )
    {
        FInt Result = Mat.Zero;

        FInt lastCost = (FInt)35;
        for ( int i = 0; i < TotalShipDesignHacks; i++ )
        {
            Result += lastCost;

            lastCost *= HackingCostGrowthBase;
        }
        if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
            temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "ShipDesignHackingCost = (for each hack, " ).Add( lastCost.ReadableString ).Add( " * " ).Add( HackingCostGrowthBase.ReadableString ).Add( "^n, where n is the number of previous hacks) = " ).Add( Result.ReadableString );


        return Result;
    }

    /// <summary>
    /// Next cost is 35·g^n after n hacks, which is exactly the amount the spent total rises by when
    /// one more hack is recorded. Both methods have to use the same first cost.
    /// </summary>
    public FInt GetHackingProgressCostOfNextShipDesignHack( bool IsFromSim )
    {
        FInt lastCost = (FInt)35;
        for ( int i = 0; i < TotalShipDesignHacks; i++ )
        {
            lastCost *= HackingCostGrowthBase;
        }
        return lastCost;
    }
    #endregion

    #region KnowledgeHacking
    /// <summary>
    /// Prices knowledge in blocks of 3000. Each full block costs 3000 times the current per-point
    /// rate, and the rate grows by g after each block. The last partial block is prorated. The
    /// total is then split across the human players that get knowledge.
    /// </summary>
    public FInt GetHackingProgressSpentOnKnowledgeHacking( bool IsFromSim )
    {
        FInt Result = Mat.Zero;

        // thousandsRaided counts whole blocks of 3000 with integer division. remainderRaided is
        // the fractional leftover, so 7500 gives 2 blocks and 0.5.
        int thousandsRaided = TotalAmountOfKnowledgeRaided / 3000;
        FInt remainderRaided = (FInt)TotalAmountOfKnowledgeRaided / (FInt)3000 - (FInt)thousandsRaided;

        FInt lastCost = FInt.FromParts( 0, 10 );
        for ( int i = 0; i < thousandsRaided; i++ )
        {
            Result += lastCost * 3000;

            lastCost *= HackingCostGrowthBase;
        }
        // Charges the partial block at the rate reached after the full blocks. For 7500 the total
        // is 3000p + 3000pg + 0.5·3000pg², where p is the starting per-point rate.
        if ( remainderRaided > Mat.Zero )
            Result += lastCost * 3000 * remainderRaided;


        // Skipped when the count is zero, which avoids dividing by zero and leaves the cost
        // undivided.
        if ( Game.Instance.Options.TotalHumanPlayersThatGetKnowledgeCount > 0 )
            Result /= Game.Instance.Options.TotalHumanPlayersThatGetKnowledgeCount;

        if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
            temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "KnowledgeHackingCost = (for each " ).Add( 3000 ).Add( " knowledge hacked, " ).Add( ( lastCost * 3000 ).ReadableString ).Add( " * " ).Add( HackingCostGrowthBase.ReadableString ).Add( "^n, where n is the amount of knowledge hacked previously divided by " ).Add( 3000 ).Add( " and rounded down) = " ).Add( Result.ReadableString );


        return Result;
    }

    /// <summary>
    /// Per-point rate after the completed 3000-point blocks. This value is not divided by the human
    /// player count the way the spent total is.
    /// </summary>
    public FInt GetHackingProgressCostOfNextPointOfKnowledgeHacking( bool IsFromSim )
    {
        int thousandsRaided = TotalAmountOfKnowledgeRaided / 3000;

        FInt Result = FInt.FromParts( 0, 10 );
        for ( int i = 0; i < thousandsRaided; i++ )
        {
            Result *= HackingCostGrowthBase;
        }
        return Result;
    }
    #endregion

    #region SuperterminalHacking
    /// <summary>
    /// Same block scheme as knowledge, with blocks of 20 ticks and a starting per-tick cost of 1.
    /// Fifty ticks cost 20 + 20g + 10g², where the last term is the prorated half block.
    /// </summary>
    public FInt GetHackingProgressSpentOnSuperterminalHacking( bool IsFromSim )
    {
        FInt Result = Mat.Zero;

        int divider = 20;
        int timesBestowed = TotalNumberOfSuperTerminalTicks / divider;
        FInt extraTimesBestowed = (FInt)TotalNumberOfSuperTerminalTicks / (FInt)divider - (FInt)timesBestowed;

        FInt lastCost = (FInt)1;
        for ( int i = 0; i < timesBestowed; i++ )
        {
            Result += lastCost * divider;

            lastCost *= HackingCostGrowthBase;
        }
        // Charges the leftover ticks at the current block's rate, so cost rises smoothly within a
        // block.
        if ( extraTimesBestowed > Mat.Zero )
            Result += lastCost * divider * extraTimesBestowed;


        if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
            temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "SuperterminalHackingCost = (for each " ).Add( divider ).Add( " AIP hacked, " ).Add( ( lastCost * 3000 ).ReadableString ).Add( " * " ).Add( HackingCostGrowthBase.ReadableString ).Add( "^n, where n is the AIP hacked previously divided by " ).Add( divider ).Add( " and rounded down) = " ).Add( Result.ReadableString );


        return Result;
    }

    /// <summary>
    /// Per-tick cost for the current block of 20. It changes only when a full block is completed.
    /// </summary>
    public FInt GetHackingProgressCostOfNextSuperterminalHackTick( bool IsFromSim )
    {
        int divider = 20;
        int timesBestowed = TotalNumberOfSuperTerminalTicks / divider;

        FInt Result = (FInt)1;
        for ( int i = 0; i < timesBestowed; i++ )
        {
            Result *= HackingCostGrowthBase;
        }
        return Result;
    }
    #endregion

    #region FabricatorHacking
    /// <summary>
    /// Same geometric series as ship design hacks, with a first cost of 30.
    /// </summary>
    public FInt GetHackingProgressSpentOnFabricatorHacking( bool IsFromSim )
    {
        FInt Result = Mat.Zero;

        FInt lastCost = (FInt)30;
        for ( int i = 0; i < TotalFabricatorHacks; i++ )
        {
            Result += lastCost;

            lastCost *= HackingCostGrowthBase;
        }
        if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
            temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "FabricatorHackingCost = (for each hack, " ).Add( lastCost.ReadableString ).Add( " * " ).Add( HackingCostGrowthBase.ReadableString ).Add( "^n, where n is the number of previous hacks) = " ).Add( Result.ReadableString );


        return Result;
    }

    /// <summary>
    /// Must share the first cost of 30 with the spent method so the next-cost estimate matches the
    /// actual increase.
    /// </summary>
    public FInt GetHackingProgressCostOfNextFabricatorHack( bool IsFromSim )
    {
        FInt lastCost = (FInt)30;
        for ( int i = 0; i < TotalFabricatorHacks; i++ )
        {
            lastCost *= HackingCostGrowthBase;
        }
        return lastCost;
    }
    #endregion

    #region AdvancedConstructorHacking
    /// <summary>
    /// Geometric series with a first cost of 100, counted over every advanced constructor hack.
    /// </summary>
    public FInt GetHackingProgressSpentOnAdvancedConstructorHacking( bool IsFromSim )
    {
        FInt Result = Mat.Zero;

        FInt lastCost = (FInt)100;
        for ( int i = 0; i < TotalAdvancedConstructorHacks; i++ )
        {
            Result += lastCost;

            lastCost *= HackingCostGrowthBase;
        }
        if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
            temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "AdvancedConstructorHackingCost = (for each hack, " ).Add( lastCost.ReadableString ).Add( " * " ).Add( HackingCostGrowthBase.ReadableString ).Add( "^n, where n is the number of previous hacks) = " ).Add( Result.ReadableString );


        return Result;
    }

    /// <summary>
    /// 100·g^n after n advanced constructor hacks, matching the spent method's next term.
    /// </summary>
    public FInt GetHackingProgressCostOfNextAdvancedConstructorHack( bool IsFromSim )
    {
        FInt lastCost = (FInt)100;
        for ( int i = 0; i < TotalAdvancedConstructorHacks; i++ )
        {
            lastCost *= HackingCostGrowthBase;
        }
        return lastCost;
    }
    #endregion

    #region DesignCorruption
    /// <summary>
    /// Geometric series with a first cost of 20.
    /// </summary>
    public FInt GetHackingProgressSpentOnDesignCorruption( bool IsFromSim )
    {
        FInt Result = Mat.Zero;

        FInt lastCost = (FInt)20;
        for ( int i = 0; i < TotalDesignCorruptions; i++ )
        {
            Result += lastCost;

            lastCost *= HackingCostGrowthBase;
        }
        if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
            temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "DesignCorruptionCost = (for each hack, " ).Add( lastCost.ReadableString ).Add( " * " ).Add( HackingCostGrowthBase.ReadableString ).Add( "^n, where n is the number of previous hacks) = " ).Add( Result.ReadableString );


        return Result;
    }

    /// <summary>
    /// 20·g^n after n corruptions, the next term of the spent series.
    /// </summary>
    public FInt GetHackingProgressCostOfNextDesignCorruption( bool IsFromSim )
    {
        FInt lastCost = (FInt)20;
        for ( int i = 0; i < TotalDesignCorruptions; i++ )
        {
            lastCost *= HackingCostGrowthBase;
        }
        return lastCost;
    }
    #endregion

    #region DesignDownload
    /// <summary>
    /// Geometric series with a first cost of 50 per download, counted over every call including
    /// repeated ship types.
    /// </summary>
    public FInt GetHackingProgressSpentOnDesignDownloading( bool IsFromSim )
    {
        FInt Result = Mat.Zero;

        FInt lastCost = (FInt)50;
        for ( int i = 0; i < TotalDesignDownloads; i++ )
        {
            Result += lastCost;

            lastCost *= HackingCostGrowthBase;
        }
        if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
            temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "DesignDownloadingCost = (for each hack, " ).Add( lastCost.ReadableString ).Add( " * " ).Add( HackingCostGrowthBase.ReadableString ).Add( "^n, where n is the number of previous hacks) = " ).Add( Result.ReadableString );


        return Result;
    }

    /// <summary>
    /// 50·g^n after n downloads, the next term of the spent series.
    /// </summary>
    public FInt GetHackingProgressCostOfNextDesignDownload( bool IsFromSim )
    {
        FInt lastCost = (FInt)50;
        for ( int i = 0; i < TotalDesignDownloads; i++ )
        {
            lastCost *= HackingCostGrowthBase;
        }
        return lastCost;
    }
    #endregion

    #region UnitSabotage
    /// <summary>
    /// Geometric series with a first cost of 5, the lowest base among the per-action costs.
    /// </summary>
    public FInt GetHackingProgressSpentOnUnitSabotage( bool IsFromSim )
    {
        FInt Result = Mat.Zero;

        FInt lastCost = (FInt)5;
        for ( int i = 0; i < TotalUnitSabotages; i++ )
        {
            Result += lastCost;

            lastCost *= HackingCostGrowthBase;
        }
        if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
            temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "UnitSabotagingCost = (for each hack, " ).Add( lastCost.ReadableString ).Add( " * " ).Add( HackingCostGrowthBase.ReadableString ).Add( "^n, where n is the number of previous hacks) = " ).Add( Result.ReadableString );


        return Result;
    }

    /// <summary>
    /// 5·g^n after n sabotages, the next term of the spent series.
    /// </summary>
    public FInt GetHackingProgressCostOfNextUnitSabotage( bool IsFromSim )
    {
        FInt lastCost = (FInt)5;
        for ( int i = 0; i < TotalUnitSabotages; i++ )
        {
            lastCost *= HackingCostGrowthBase;
        }
        return lastCost;
    }
    #endregion

    #region SensorHacks
    /// <summary>
    /// Geometric series with a first cost of 10.
    /// </summary>
    public FInt GetHackingProgressSpentOnSensorHacks( bool IsFromSim )
    {
        FInt Result = Mat.Zero;

        FInt lastCost = (FInt)10;
        for ( int i = 0; i < TotalSensorHacks; i++ )
        {
            Result += lastCost;

            lastCost *= HackingCostGrowthBase;
        }
        if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
            temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "SensorHackCost = (for each hack, " ).Add( lastCost.ReadableString ).Add( " * " ).Add( HackingCostGrowthBase.ReadableString ).Add( "^n, where n is the number of previous hacks) = " ).Add( Result.ReadableString );


        return Result;
    }

    /// <summary>
    /// 10·g^n after n sensor hacks, the next term of the spent series.
    /// </summary>
    public FInt GetHackingProgressCostOfNextSensorHack( bool IsFromSim )
    {
        FInt lastCost = (FInt)10;
        for ( int i = 0; i < TotalSensorHacks; i++ )
        {
            lastCost *= HackingCostGrowthBase;
        }
        return lastCost;
    }
    #endregion

    #region BeaconHacks
    /// <summary>
    /// Geometric series with a first cost of 100.
    /// </summary>
    public FInt GetHackingProgressSpentOnBeaconHacks( bool IsFromSim )
    {
        FInt Result = Mat.Zero;

        FInt lastCost = (FInt)100;
        for ( int i = 0; i < TotalBeaconHacks; i++ )
        {
            Result += lastCost;

            lastCost *= HackingCostGrowthBase;
        }
        if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
            temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "BeaconHackCost = (for each hack, " ).Add( lastCost.ReadableString ).Add( " * " ).Add( HackingCostGrowthBase.ReadableString ).Add( "^n, where n is the number of previous hacks) = " ).Add( Result.ReadableString );


        return Result;
    }

    /// <summary>
    /// 100·g^n after n beacon hacks, the next term of the spent series.
    /// </summary>
    public FInt GetHackingProgressCostOfNextBeaconHack( bool IsFromSim )
    {
        FInt lastCost = (FInt)100;
        for ( int i = 0; i < TotalBeaconHacks; i++ )
        {
            lastCost *= HackingCostGrowthBase;
        }
        return lastCost;
    }
    #endregion

    #region ExileSurveying
    /// <summary>
    /// Geometric series with a first cost of 10.
    /// </summary>
    public FInt GetHackingProgressSpentOnExileSurveys( bool IsFromSim )
    {
        FInt Result = Mat.Zero;

        FInt lastCost = (FInt)10;
        for ( int i = 0; i < TotalExileSurveys; i++ )
        {
            Result += lastCost;

            lastCost *= HackingCostGrowthBase;
        }
        if ( Game.Instance.GameSettings.EnableAdvancedLogging && debug_GetTotalHackingAntagonism )
            temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "ExileSurveyCost = (for each hack, " ).Add( lastCost.ReadableString ).Add( " * " ).Add( HackingCostGrowthBase.ReadableString ).Add( "^n, where n is the number of previous hacks) = " ).Add( Result.ReadableString );


        return Result;
    }

    /// <summary>
    /// 10·g^n after n exile surveys, the next term of the spent series.
    /// </summary>
    public FInt GetHackingProgressCostOfNextExileSurvey( bool IsFromSim )
    {
        FInt lastCost = (FInt)10;
        for ( int i = 0; i < TotalExileSurveys; i++ )
        {
            lastCost *= HackingCostGrowthBase;
        }
        return lastCost;
    }
    #endregion

    /// <summary>
    /// Static lookup emptied by PerformClearEntireGameLogic together with the logging buffer.
    /// </summary>
    public static readonly ZenmevelSparseLookup<ForegroundObjectType, int> temp_HackingResponseTypesSpawned = ZenmevelSparseLookup<ForegroundObjectType, int>.Create();

    /// <summary>
    /// Does nothing unless the transgression flag was set by an earlier sim-side antagonism call.
    /// Because the flag stays set, each later call while it remains set queues another ship.
    /// </summary>
    public void CheckForPunishTheNumericTransgressor( Planet targetPlanet, ZenmevelPoint spawnLocation, int playerNumber )
    {
        if ( !PlayerHasTransgressedInTheForbiddenNumbers )
            return;

        // Only this branch issues the command, so when IsGameHostNonSim is false the call has no
        // effect even with the flag set.
        if ( Game.Instance.IsGameHostNonSim )
        {
            GameCommand command = GameCommand.Create( GameCommandType.AIBuyShip, false );
            // The ship is placed on targetPlanet at spawnLocation for playerNumber. The array's
            // values must stay in the order the AIBuyShip command reads them.
            command.Fill( new object[] { -1, (int)ShipType.Sweeper, playerNumber, targetPlanet.PlanetNumber, spawnLocation.X, spawnLocation.Y, -1 } );
            Game.Instance.RequestGameCommand( command );
        }
    }
    /// <summary>
    /// Growth factor g shared by every cost series and next-cost method. Changing it reprices all
    /// past actions at once, because totals are recomputed from the counters.
    /// </summary>
    static readonly FInt HackingCostGrowthBase = FInt.FromParts(1,500);
    #endregion
}
