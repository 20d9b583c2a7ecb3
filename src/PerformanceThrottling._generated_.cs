/// <summary>
/// Spreads expensive per-player work across turns and cycles by giving each of 10 players a points
/// budget in each of 25 categories, kept in flat static arrays. Callers check GetThrottlePermits
/// before an action and call DeductFromThrottle after it; the deduction also records the current
/// planet and object index as a resume marker, so work refused for lack of points picks up after
/// that spot later. InitializeThrottlesForThisTurn refills categories numbered below
/// CollisionChecks, while UpdateThrottlesForNewCycle refills those from CollisionChecks up. A
/// category that still has points when refilled has its marker cleared, so scanning restarts from
/// the beginning.
/// </summary>
public static class PerformanceThrottling
{
    /// <summary>
    /// Each array is indexed as player * 25 + category; player 2, category 4 is slot 54. A player
    /// number outside 0 to 9 or a category of 25 or more falls outside the 250 slots and throws.
    /// </summary>
    public static int[] RemainingThrottlingPointsByPlayerAndCategory = new int[ 10*THROTTLES_PER_PLAYER ];
    public static int[] PlanetIDAtWhichToResumeByPlayerAndCategory = new int[ 10*THROTTLES_PER_PLAYER ];
    public static int[] FGObjectNumberAtWhichToResumeByPlayerAndCategory = new int[ 10*THROTTLES_PER_PLAYER ];
    /// <summary>
    /// GetThrottlePermits and DeductFromThrottle read these two as the current scan position when
    /// comparing against or storing resume markers.
    /// </summary>
    public static int CurrentPlanetIndex = -1;
    public static int CurrentFGObjectIndex = -1;
    //these actually talk about THIS ONE CHECK, not the PREVIOUS one... but there isn't a viable way to know ahead of time how expensive things will be ahead of time, so you're sort of forced to learn what the last one COST to get the one now...
    public static int ApproximateCostOfLastCollisionCheck = 0;
    public static int ApproximateCostOfLastTryFindOther = 0;
    public static int ApproximateCostOfLastTryProtections = 0;
    public const int THROTTLES_PER_PLAYER = 25;
    /// <summary>
    /// Categories below this enum value are handled per turn, and those from it up are handled per
    /// cycle.
    /// </summary>
    private const ActionThrottlingCategory FIRST_PER_CYCLE_THROTTLE = ActionThrottlingCategory.CollisionChecks;
    
    /// <summary>
    /// Sets every budget to zero and every resume marker to -1, meaning no marker, for all 250
    /// slots.
    /// </summary>
    public static void Initialize()
    {
        for ( int i = 0; i < 10; i++ )
        {
            for ( int j = 0; j < THROTTLES_PER_PLAYER; j++ )
            {
                RemainingThrottlingPointsByPlayerAndCategory[i*THROTTLES_PER_PLAYER + j] = 0;
                PlanetIDAtWhichToResumeByPlayerAndCategory[i*THROTTLES_PER_PLAYER + j] = -1;
                FGObjectNumberAtWhichToResumeByPlayerAndCategory[i*THROTTLES_PER_PLAYER + j] = -1;
            }
        }
    }
    public static void InitializeThrottlesForThisTurn()
    {
        int p;
        
        for ( int i = 0; i < 10; i++ )
        {
            p = i * THROTTLES_PER_PLAYER;
            // A per-turn category that still had points left did not run out, so its marker is
            // cleared; one that ran dry keeps its marker and resumes after that spot this turn.
            for ( int catIndex = 0; catIndex < (int)FIRST_PER_CYCLE_THROTTLE; catIndex++ )
            {
                if ( RemainingThrottlingPointsByPlayerAndCategory[p + catIndex] > 0 )
                {
                    PlanetIDAtWhichToResumeByPlayerAndCategory[p + catIndex] = -1;
                    FGObjectNumberAtWhichToResumeByPlayerAndCategory[p + catIndex] = -1;
                }
            }
            // Per-cycle budgets are zeroed here; any category assigned below that falls in this
            // range gets its value back, since the assignments come after.
            for ( int catIndex = (int)FIRST_PER_CYCLE_THROTTLE; catIndex < THROTTLES_PER_PLAYER; catIndex++ )
            {
                RemainingThrottlingPointsByPlayerAndCategory[p + catIndex] = 0;
            }
            // MUL doubles most turn budgets, for example PickupStuff gets 50 * 2 = 100; the
            // THROTTLES_PER_PLAYER entries work out to 25 * 2 = 50.
            int MUL = 2;
            RemainingThrottlingPointsByPlayerAndCategory[p + (int)ActionThrottlingCategory.PickupStuff] = 50 * MUL;
            RemainingThrottlingPointsByPlayerAndCategory[p + (int)ActionThrottlingCategory.AttackStuff] = 100 * MUL;
            RemainingThrottlingPointsByPlayerAndCategory[p + (int)ActionThrottlingCategory.AttackStuffN3W3] = 50 * MUL;
            RemainingThrottlingPointsByPlayerAndCategory[p + (int)ActionThrottlingCategory.AttackStuffN3W5] = THROTTLES_PER_PLAYER * MUL;
            RemainingThrottlingPointsByPlayerAndCategory[p + (int)ActionThrottlingCategory.AttackStuffW3] = 100 * MUL;
            RemainingThrottlingPointsByPlayerAndCategory[p + (int)ActionThrottlingCategory.AttackStuffW5] = THROTTLES_PER_PLAYER * MUL;
            RemainingThrottlingPointsByPlayerAndCategory[p + (int)ActionThrottlingCategory.AttackStuffShipsOnly] = 10 * MUL;
            RemainingThrottlingPointsByPlayerAndCategory[p + (int)ActionThrottlingCategory.DefendVsAttackStuffN3W3] = 150 * MUL;
            RemainingThrottlingPointsByPlayerAndCategory[p + (int)ActionThrottlingCategory.DefendVsAttackStuffN3W5] = 50 * MUL;
            RemainingThrottlingPointsByPlayerAndCategory[p + (int)ActionThrottlingCategory.DefendVsAttackStuffW5] = THROTTLES_PER_PLAYER * MUL;
            RemainingThrottlingPointsByPlayerAndCategory[p + (int)ActionThrottlingCategory.DefendVsAttackStuffShipsOnly] = 10 * MUL;
            RemainingThrottlingPointsByPlayerAndCategory[p + (int)ActionThrottlingCategory.CollectTrade] = 100 * MUL;
            RemainingThrottlingPointsByPlayerAndCategory[p + (int)ActionThrottlingCategory.Fleeing] = 50 * MUL;
            RemainingThrottlingPointsByPlayerAndCategory[p + (int)ActionThrottlingCategory.Heal] = 50 * MUL;
            RemainingThrottlingPointsByPlayerAndCategory[p + (int)ActionThrottlingCategory.Command] = 150 * MUL;
            // The entries from here on are set without MUL.
            RemainingThrottlingPointsByPlayerAndCategory[p + (int)ActionThrottlingCategory.GetTargets_AGGREGATE_LEADER_WITH_NO_TARGET_LIST] = 50;
            RemainingThrottlingPointsByPlayerAndCategory[p + (int)ActionThrottlingCategory.GetTargets_AGGREGATE_FOLLOWER_WITHIN_RANGE_WITH_NO_TARGET_LIST] = 10;
            RemainingThrottlingPointsByPlayerAndCategory[p + (int)ActionThrottlingCategory.CollisionChecksPerTurn] = 4000; //there are a crapton of these
            RemainingThrottlingPointsByPlayerAndCategory[p + (int)ActionThrottlingCategory.FindRepairMannerPerTurn] = 1;
            RemainingThrottlingPointsByPlayerAndCategory[p + (int)ActionThrottlingCategory.FindProtectionsPerTurn] = 4;
        }
    }
    /// <summary>
    /// Unlike the turn refill, the per-cycle budgets are simply overwritten here without being
    /// zeroed first.
    /// </summary>
    public static void UpdateThrottlesForNewCycle()
    {
        int p;
        
        for ( int i = 0; i < 10; i++ )
        {
            p = i * THROTTLES_PER_PLAYER;
            // Same rule as the turn refill: a category with points left ended the cycle without
            // running dry, so its resume marker is dropped.
            for ( int catIndex = (int)FIRST_PER_CYCLE_THROTTLE; catIndex < THROTTLES_PER_PLAYER; catIndex++ )
            {
                if ( RemainingThrottlingPointsByPlayerAndCategory[p + catIndex] > 0 )
                {
                    //we're running off of points for this cycle, period... so we should move on and stop looking for what we'd so normally start at
                    PlanetIDAtWhichToResumeByPlayerAndCategory[p + catIndex] = -1;
                    FGObjectNumberAtWhichToResumeByPlayerAndCategory[p + catIndex] = -1;
                }
            }
            RemainingThrottlingPointsByPlayerAndCategory[p + (int)ActionThrottlingCategory.CollisionChecks] = 50000;
            RemainingThrottlingPointsByPlayerAndCategory[p + (int)ActionThrottlingCategory.FindRepairManner] = 3;
            RemainingThrottlingPointsByPlayerAndCategory[p + (int)ActionThrottlingCategory.FindProtections] = 10000;
            RemainingThrottlingPointsByPlayerAndCategory[p + (int)ActionThrottlingCategory.Aggregate] = 5;
            RemainingThrottlingPointsByPlayerAndCategory[p + (int)ActionThrottlingCategory.FindOtherForegroundObjects] = 1000; //this one is replenished groan
        }
    }
    /// <summary>
    /// Refuses the action when the scan has not yet moved past the stored marker; otherwise it
    /// permits it only if the budget is still above zero.
    /// </summary>
    public static bool GetThrottlePermits( int PlayerNumber, ActionThrottlingCategory Throttle )
    {
        // Despite its name, this holds the flat slot index, not a point count.
        int points = PlayerNumber*THROTTLES_PER_PLAYER + (int)Throttle;
        //planets will always stay lined up
        int pointsFGObjectNumber = CurrentPlanetIndex - PlanetIDAtWhichToResumeByPlayerAndCategory[points];
        // With a marker at planet 5, object 12: planet 4 gives -1 and is refused; planet 5, object
        // 12 gives 0 and is refused; planet 5, object 13 or planet 6 passes on to the points
        // check. A cleared marker of -1 lets any planet index of 0 or more through.
        if ( pointsFGObjectNumber < 0 || ( pointsFGObjectNumber == 0 && CurrentFGObjectIndex <= FGObjectNumberAtWhichToResumeByPlayerAndCategory[points] ) )
            return false;

        // Budgets can go negative after a large deduction, and any value of zero or below refuses.
        return RemainingThrottlingPointsByPlayerAndCategory[points] > 0;
    }
    public static void DeductFromThrottle( int PlayerNumber, ActionThrottlingCategory Throttle, int Amount = 1 )
    {
        int points = PlayerNumber*THROTTLES_PER_PLAYER + (int)Throttle;
        // Storing the current position here is what makes later GetThrottlePermits calls refuse
        // anything at or before this spot.
        PlanetIDAtWhichToResumeByPlayerAndCategory[points] = CurrentPlanetIndex;
        FGObjectNumberAtWhichToResumeByPlayerAndCategory[points] = CurrentFGObjectIndex;
        switch ( Throttle )
        {
            // Collision checks also pay the cost stored from the previous check, which is then
            // cleared: Amount 1 plus a stored 40 deducts 41.
            case ActionThrottlingCategory.CollisionChecks:
                Amount += ApproximateCostOfLastCollisionCheck;
                ApproximateCostOfLastCollisionCheck = 0;
                break;
            default:
                break;
        }
        // Nothing stops the subtraction at zero, so the budget can drop below it.
        RemainingThrottlingPointsByPlayerAndCategory[points] -= Amount;
    }
    private static string LastDebugThrottleText = "";
    private static int LastDebugThrottleTextGameSecond = -1;
    private static int LastDebugThrottleTextGameTurn = -1;
    private static int LastDebugThrottleTextGameCycle = -1;
    /// <summary>
    /// Builds a text dump of the resume markers and budgets, reusing the cached text while the game
    /// is not running or when the game second, processing turn and cycle all match the last build.
    /// </summary>
    public static void WriteDebugThrottleTextToStringBuilder( System.Text.StringBuilder Builder )
    {
        if ( Game.Instance.RunStatus != RunStatus.Running )
            Builder.Append( LastDebugThrottleText );
        else if ( Game.Instance.GameSecond == LastDebugThrottleTextGameSecond && Game.Instance.ProcessingTurn == LastDebugThrottleTextGameTurn && Game.Instance.ProcessCycle == LastDebugThrottleTextGameCycle )
            Builder.Append( LastDebugThrottleText );
        else
        {
            LastDebugThrottleTextGameSecond = Game.Instance.GameSecond;
            LastDebugThrottleTextGameTurn = Game.Instance.ProcessingTurn;
            LastDebugThrottleTextGameCycle = Game.Instance.ProcessCycle;
            System.Text.StringBuilder b = new System.Text.StringBuilder();
            int p;
            // Only categories from GetTargets_AGGREGATE_LEADER_WITH_NO_TARGET_LIST up to slot 24
            // are shown.
            for ( ActionThrottlingCategory cat = ActionThrottlingCategory.GetTargets_AGGREGATE_LEADER_WITH_NO_TARGET_LIST; (int)cat < THROTTLES_PER_PLAYER; cat++ )
            {
                bool didWriteAnything = false;
                // A category gets a line only if at least one player has a marker set in it.
                for ( int i = 0; i < 10; i++ )
                {
                    p = i*THROTTLES_PER_PLAYER;
                    if ( PlanetIDAtWhichToResumeByPlayerAndCategory[p + (int)cat] != -1 || FGObjectNumberAtWhichToResumeByPlayerAndCategory[p + (int)cat] != -1 )
                    {
                        didWriteAnything = true;
                        break;
                    }
                }
                if ( didWriteAnything )
                {
                    b.Append( cat.ToString() );
                    for ( int i = 0; i < 10; i++ )
                    {
                        p = i*THROTTLES_PER_PLAYER;
                        // Each player shows as " clr" when both markers are -1, otherwise as "
                        // planet,object:points", such as " 5,12:-3".
                        if ( PlanetIDAtWhichToResumeByPlayerAndCategory[p + (int)cat] == -1 &&  FGObjectNumberAtWhichToResumeByPlayerAndCategory[p + (int)cat] == -1 )
                            b.Append( " clr" );
                        else
                        {
                            b.Append( " " );
                            b.Append( PlanetIDAtWhichToResumeByPlayerAndCategory[p + (int)cat] );
                            b.Append( "," );
                            b.Append( FGObjectNumberAtWhichToResumeByPlayerAndCategory[p + (int)cat] );
                            b.Append( ":" );
                            b.Append( RemainingThrottlingPointsByPlayerAndCategory[p + (int)cat] );
                        }
                    }
                    b.Append( "\n" );
                }
            }
            LastDebugThrottleText = b.ToString();
            Builder.Append( LastDebugThrottleText );
        }
    }
}
