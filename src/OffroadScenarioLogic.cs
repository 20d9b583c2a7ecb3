/*
 * Tracks the side scenarios of the current game and turns their outcomes into unlocks, experience,
 * difficulty and splinter-faction strength. One shared instance holds the scenario list and a few
 * counters. The serialize pair writes and reads that state, PerformPerGameSecondLogic ticks it,
 * and PerformClearEntireGameLogic wipes it. Most queries walk the list and filter by type and by
 * success or failure. GiveSuccessRewards unlocks hulls first, then module lines and fortress
 * techs, then grants experience and knowledge; when the alternate champion progress option is
 * above zero, experience gains also pay level-based rewards through
 * AltProgress_CheckForLevelUpReward. Random picks are seeded from the map seed, so the same map
 * and inputs give the same choices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmevel.Universal;

/// <summary>
/// All scenario state lives on the one instance below; the static reward helpers reach it through
/// Instance rather than taking it as a parameter.
/// </summary>
public class OffroadScenarioLogic
{
    /// <summary>
    /// Thresholds read by GetHighestChampionMarkThatShouldBeRewarded: with fewer than 1 concluded
    /// scenario the reward mark is 1, fewer than 4 gives 2, fewer than 8 gives 3, and 8 or more
    /// gives 4.
    /// </summary>
    public const int DO_NOT_GRANT_DESTROYER_UNTIL_COMPLETED_SCENARIO_COUNT = 1;
    public const int DO_NOT_GRANT_CRUISER_UNTIL_COMPLETED_SCENARIO_COUNT = 4;
    public const int DO_NOT_GRANT_BATTLESHIP_UNTIL_COMPLETED_SCENARIO_COUNT = 8;

    /// <summary>
    /// The constructor is private, so every caller, including the static methods in this class,
    /// goes through this single object.
    /// </summary>
    public static readonly OffroadScenarioLogic Instance = new OffroadScenarioLogic();
    #region Tweakables
    /// <summary>
    /// When true, GiveSuccessRewards raises every reward to its maximum and
    /// GetUnlockStateOfNonHumanHulls reports every race as unlocked. GiveSuccessRewards switches it
    /// on by itself when the scenario type under test concludes, and nothing in this class sets it
    /// back to false.
    /// </summary>
    public static bool DEBUG_GIVE_EVERYTHING = false;

    /// <summary>
    /// Written first by SerializeScenarioDataTo. DeserializeScenarioDataFrom compares the stored
    /// value with 10 and 11 to decide which trailing fields exist, so a new trailing field needs a
    /// higher number and a matching check there.
    /// </summary>
    private const int SCENARIO_DATA_VERSION = 11;
    #endregion

    #region State
    /// <summary>
    /// Every scenario created for this game, in creation order; the lookups that return the first
    /// match depend on that order.
    /// </summary>
    private readonly List<OffroadScenario> ScenariosInCurrentGame = new List<OffroadScenario>();
    /// <summary>
    /// In this class it is only saved, loaded and reset; PerformClearEntireGameLogic puts it back
    /// to false.
    /// </summary>
    public bool AllowDuplicateScenarios = false;
    /// <summary>
    /// Both magnitudes are only saved, loaded and reset in this class; PerformClearEntireGameLogic
    /// sets them back to zero.
    /// </summary>
    public int TotalAlternateChampionUnlockMagnitude = 0;
    public int SpentAlternateChampionUnlockMagnitude = 0;
    /// <summary>
    /// Starbase types already spawned through the alternate progress path, so a later level does
    /// not pick the same type again. It is not part of the saved data, so after a load it starts
    /// empty.
    /// </summary>
    private List<ForegroundObjectType> OtherSplinterFactionsGrantedThisSession = new List<ForegroundObjectType>();
    #endregion State

    #region Construction
    /// <summary>
    /// Private so that Instance stays the only object of this class.
    /// </summary>
    private OffroadScenarioLogic()
    {
    }
    #endregion construction

    #region Serialize/Deserialize
    /// <summary>
    /// Layout: version, scenario count, each scenario behind a delimiter, then the duplicate flag
    /// and the two magnitudes. DeserializeScenarioDataFrom reads in exactly this order, so any
    /// change here must be mirrored there.
    /// </summary>
    public void SerializeScenarioDataTo( ZenmevelSerializationBuffer Buffer )
    {
        Buffer.Add( SCENARIO_DATA_VERSION );
        
        // The count goes first so the reader knows how many scenario records follow.
        Buffer.AddDelimiterAnd( this.ScenariosInCurrentGame.Count );
        for ( int i = 0; i < this.ScenariosInCurrentGame.Count; i++ )
        {
            Buffer.AddDelimiter();
            OffroadScenario scenario = this.ScenariosInCurrentGame[ i ];
            scenario.SerializeTo( Buffer );
        }
        // New fields are only ever appended after the scenarios, tagged with the version that
        // introduced them, so older saves simply end before them.
        Buffer.AddDelimiterAnd( this.AllowDuplicateScenarios ); //v10+
        Buffer.AddDelimiterAnd( this.TotalAlternateChampionUnlockMagnitude ); //v11+
        Buffer.AddDelimiterAnd( this.SpentAlternateChampionUnlockMagnitude ); //v11+
    }

    /// <summary>
    /// Reads what SerializeScenarioDataTo wrote. Scenarios are appended to the existing list rather
    /// than replacing it, so any entries already present stay alongside the loaded ones.
    /// </summary>
    public void DeserializeScenarioDataFrom( ZenmevelDeserializationBuffer InputBuffer )
    {
        // Passed to each scenario reader and checked below, so an older save still parses with
        // only the fields it had.
        int version = InputBuffer.ReadInt32();
        
        int count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
        {
            this.ScenariosInCurrentGame.Add( OffroadScenario.DeserializeFrom( InputBuffer, version ) );
        }
        // Saves older than version 10 lack the flag, which then keeps its current value.
        if ( version >= 10 ) //v10+ has it
            this.AllowDuplicateScenarios = InputBuffer.ReadBool();

        // Example: a version 10 save reads the flag but not the magnitudes, which keep their
        // current values.
        if ( version >= 11 ) //v11+ has it
        {
            this.TotalAlternateChampionUnlockMagnitude = InputBuffer.ReadInt32();
            this.SpentAlternateChampionUnlockMagnitude = InputBuffer.ReadInt32();
        }
    }
    #endregion serialize/deserialize

    /// <summary>
    /// Runs once per game second. It first makes sure the introductory journal entry for champion
    /// games exists, then ticks each scenario in list order.
    /// </summary>
    public void PerformPerGameSecondLogic()
    {
        // The entry is only created in games with a champion player, and the existence check keeps
        // it to a single entry of each type.
        if ( Instance.GetDoesGameHaveAnyChampionPlayers() )
        {
            // Any setting above zero for the alternate champion progress option selects the
            // alternate journal entry.
            if ( Game.Instance.Options.AIMinorFactions[ (int)AIMinorFaction.ChampionAltProgress ] > 0 )
            {
                if ( JournalEntry.CheckForExistenceOfJournalEntry( JournalEntryType.Flavor_StartingWithAShadowShip_Alternate ) == false )
                    JournalEntry.GenerateNewJournalEntry( JournalEntryType.Flavor_StartingWithAShadowShip_Alternate, -1 );
            }
            else
            {
                if ( JournalEntry.CheckForExistenceOfJournalEntry( JournalEntryType.Flavor_StartingWithAShadowShip ) == false )
                    JournalEntry.GenerateNewJournalEntry( JournalEntryType.Flavor_StartingWithAShadowShip, -1 );
            }
        }

        // Each scenario's own per-second logic runs after the journal check, in list order.
        for ( int i = 0; i < this.ScenariosInCurrentGame.Count; i++ )
        {
            OffroadScenario scenario = this.ScenariosInCurrentGame[ i ];
            scenario.PerformPerGameSecondLogic();
        }
    }

    /// <summary>
    /// Resets everything this instance owns to a new-game state, including the session list of
    /// spawned starbases. The static DEBUG_GIVE_EVERYTHING flag is not touched here.
    /// </summary>
    public void PerformClearEntireGameLogic()
    {
        this.ScenariosInCurrentGame.Clear();
        this.AllowDuplicateScenarios = false;
        this.TotalAlternateChampionUnlockMagnitude = 0;
        this.SpentAlternateChampionUnlockMagnitude = 0;
        this.OtherSplinterFactionsGrantedThisSession.Clear();
    }

    /// <summary>
    /// Lets each scenario append its own incoming-wave alerts to the shared list; the list is not
    /// cleared here, so the caller controls its contents.
    /// </summary>
    public void CheckForAlertsToAdd( List<IncomingWaveInfo> AlertList )
    {
        for ( int i = 0; i < this.ScenariosInCurrentGame.Count; i++ )
        {
            OffroadScenario scenario = this.ScenariosInCurrentGame[ i ];
            scenario.CheckForAlertsToAdd( AlertList );
        }
    }

    /// <summary>
    /// Fills the static working list for the pre-game or in-game case, then indexes it with
    /// Random.Next(0, Count). Returns null when the list is empty, so callers have to handle that.
    /// </summary>
    public OffroadScenarioTypeData PickRandomScenarioTypeData( MersenneTwister Random, bool IsForPreGame )
    {
        OffroadScenarioTypeData.FillWorkingList( IsForPreGame );
        if ( OffroadScenarioTypeData.WorkingList.Count <= 0 )
            return null; //uh oh!

        return OffroadScenarioTypeData.WorkingList[ Random.Next( 0, OffroadScenarioTypeData.WorkingList.Count ) ];
    }

    /// <summary>
    /// Creates and records a scenario without looking for an existing one of the same type; neither
    /// AllowDuplicateScenarios nor GetDoesGameAlreadyHaveScenarioOfType is consulted here.
    /// </summary>
    public OffroadScenario MapGenOnly_CreateNewScenario( OffroadScenarioType Type )
    {
        OffroadScenario scenario = OffroadScenario.Create( Type );
        this.ScenariosInCurrentGame.Add( scenario );
        return scenario;
    }

    /// <summary>
    /// Returns the first scenario in list order whose involved planet IDs include this planet's
    /// number, and null for a null planet or when no scenario matches.
    /// </summary>
    public OffroadScenario GetScenarioContainingPlanet( Planet Planet )
    {
        if ( Planet == null )
            return null;

        for ( int i = 0; i < this.ScenariosInCurrentGame.Count; i++ )
        {
            OffroadScenario scenario = this.ScenariosInCurrentGame[ i ];
            if ( scenario.InvolvedPlanetIDs.Contains( Planet.PlanetNumber ) == false )
                continue;

            return scenario;
        }
        return null;
    }

    /// <summary>
    /// True as soon as any scenario of the type exists, whether or not it has started or concluded.
    /// </summary>
    public bool GetDoesGameAlreadyHaveScenarioOfType( OffroadScenarioType Type )
    {
        for ( int i = 0; i < this.ScenariosInCurrentGame.Count; i++ )
        {
            OffroadScenario scenario = this.ScenariosInCurrentGame[ i ];
            if ( scenario.TypeData.Type != Type )
                continue;

            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns false outright unless the AncientShadows expansion is enabled. Otherwise returns
    /// true on the first non-AI player whose role is FreeAgent or NormalAndFreeAgent.
    /// </summary>
    public bool GetDoesGameHaveAnyChampionPlayers()
    {
        if ( Game.Instance.Options.EnabledExpansions[ (int)Expansion.AncientShadows ] == false )
            return false;

        for ( int i = 0; i < Game.Instance.players.Length; i++ )
        {
            Player player = Game.Instance.players[ i ];
            if ( player.Type == PlayerType.AI )
                continue;

            if ( player.HumanPlayerRole == HumanPlayerRole.FreeAgent ||
                 player.HumanPlayerRole == HumanPlayerRole.NormalAndFreeAgent )
                return true; //OH WE HAVE ONE!                                            
        }
        return false;
    }

    #region Level Up Logic
    /// <summary>
    /// Counts successes only; failed and unfinished scenarios are skipped.
    /// </summary>
    public int GetNumberOfScenariosCompletedSuccessfully()
    {
        int result = 0;
        for ( int i = 0; i < this.ScenariosInCurrentGame.Count; i++ )
        {
            OffroadScenario scenario = this.ScenariosInCurrentGame[ i ];
            if ( scenario.GetHasBeenCompletedSuccessfully() == false )
                continue;

            result++;
        }
        return result;
    }
    /// <summary>
    /// Convenience overload; passing -1 turns the time cutoff off.
    /// </summary>
    public int GetNumberOfScenariosOfTypeCompletedSuccessfully( OffroadScenarioType Type )
    {
        return this.GetNumberOfScenariosOfTypeCompletedSuccessfully( Type, -1 );
    }
    /// <summary>
    /// Counts successful scenarios of one type. A cutoff of zero or more drops scenarios concluded
    /// after it, while one concluded exactly at the cutoff still counts. Example: with cutoff 600,
    /// a scenario concluded at 600 counts and one concluded at 601 does not.
    /// </summary>
    public int GetNumberOfScenariosOfTypeCompletedSuccessfully( OffroadScenarioType Type, int OnlyCountIfConcludedBeforeGameSecond )
    {
        int result = 0;
        for ( int i = 0; i < this.ScenariosInCurrentGame.Count; i++ )
        {
            OffroadScenario scenario = this.ScenariosInCurrentGame[ i ];
            if ( scenario.TypeData.Type != Type )
                continue;
            if ( scenario.GetHasBeenCompletedSuccessfully() == false )
                continue;
            if ( OnlyCountIfConcludedBeforeGameSecond >= 0 &&
                 scenario.GameSecondConcluded > OnlyCountIfConcludedBeforeGameSecond )
                continue;

            result++;
        }
        return result;
    }
    /// <summary>
    /// Same filter as the success count, but on failures and with no time cutoff.
    /// </summary>
    public int GetNumberOfScenariosOfTypeCompletedUnsuccessfully( OffroadScenarioType Type )
    {
        int result = 0;
        for ( int i = 0; i < this.ScenariosInCurrentGame.Count; i++ )
        {
            OffroadScenario scenario = this.ScenariosInCurrentGame[ i ];
            if ( scenario.TypeData.Type != Type )
                continue;
            if ( scenario.GetHasBeenCompletedUnsuccessfully() == false )
                continue;

            result++;
        }
        return result;
    }

    /// <summary>
    /// Counts every concluded scenario whichever way it ended;
    /// GetHighestChampionMarkThatShouldBeRewarded builds on this number.
    /// </summary>
    public int GetNumberOfScenariosCompletedSuccessfullyOrUnsuccessfully()
    {
        int result = 0;
        for ( int i = 0; i < this.ScenariosInCurrentGame.Count; i++ )
        {
            OffroadScenario scenario = this.ScenariosInCurrentGame[ i ];
            if ( scenario.GetHasBeenCompletedSuccessfully() == false &&
                 scenario.GetHasBeenCompletedUnsuccessfully() == false )
                continue;

            result++;
        }
        return result;
    }

    /// <summary>
    /// Returns the conclusion second of the first concluded scenario of the type in list order, or
    /// -1 if none of that type has concluded.
    /// </summary>
    public int GetGameSecondOfConclusionOfScenarioType( OffroadScenarioType Type )
    {
        for ( int i = 0; i < this.ScenariosInCurrentGame.Count; i++ )
        {
            OffroadScenario scenario = this.ScenariosInCurrentGame[ i ];
            if ( scenario.TypeData.Type != Type )
                continue;
            if ( scenario.GetHasBeenCompletedUnsuccessfully() == false &&
                 scenario.GetHasBeenCompletedSuccessfully() == false )
                continue;

            return scenario.GameSecondConcluded;
        }
        return -1;
    }

    /// <summary>
    /// A negative start second marks a scenario that has not started. Returns the first started
    /// one's start second, or -1.
    /// </summary>
    public int GetGameSecondOfStartingOfScenarioType( OffroadScenarioType Type )
    {
        for ( int i = 0; i < this.ScenariosInCurrentGame.Count; i++ )
        {
            OffroadScenario scenario = this.ScenariosInCurrentGame[ i ];
            if ( scenario.TypeData.Type != Type )
                continue;
            if ( scenario.GameSecondStarted < 0 )
                continue; //not started yet

            return scenario.GameSecondStarted;
        }
        return -1;
    }

    /// <summary>
    /// Scenarios whose type is still ScenarioNotYetSelected are left out of the count.
    /// </summary>
    public int GetNumberOfScenariosGenerated()
    {
        int result = 0;
        for ( int i = 0; i < this.ScenariosInCurrentGame.Count; i++ )
        {
            OffroadScenario scenario = this.ScenariosInCurrentGame[ i ];
            if ( scenario.TypeData.Type == OffroadScenarioType.ScenarioNotYetSelected )
                continue;
            result++;
        }
        return result;
    }

    /// <summary>
    /// Counts every scenario of the type, whether started, concluded or neither.
    /// </summary>
    public int GetNumberOfScenariosGeneratedOfType( OffroadScenarioType Type )
    {
        int result = 0;
        for ( int i = 0; i < this.ScenariosInCurrentGame.Count; i++ )
        {
            OffroadScenario scenario = this.ScenariosInCurrentGame[ i ];
            if ( scenario.TypeData.Type != Type )
                continue;
            result++;
        }
        return result;
    }

    /// <summary>
    /// Either outcome counts as completed here.
    /// </summary>
    public bool GetHasThisTypeOfScenarioBeenCompleted(OffroadScenarioType Type)
    {
        for ( int i = 0; i < this.ScenariosInCurrentGame.Count; i++ )
        {
            OffroadScenario scenario = this.ScenariosInCurrentGame[ i ];
            if ( scenario.GetHasBeenCompletedSuccessfully() == false &&
                 scenario.GetHasBeenCompletedUnsuccessfully() == false )
                continue; //not done yet

            if ( scenario.TypeData.Type != Type )
                continue; //wrong type

            return true; //found it
        }
        return false; //not found
    }

    /// <summary>
    /// Builds the pool of champion module and projected-shadow unlocks allowed by the race flags,
    /// then returns a random one that players lack and whose prerequisite they hold, or
    /// TechType.None. Each tech appears in exactly one condition, so the pool has no duplicates.
    /// Example: with only IncludeSpireStuff, the pool is polarizer, impulse reaction, translocator,
    /// photon lance, rail cluster, rail cannon, plasma siege cannon and tachyon pulse emitter.
    /// </summary>
    public TechType GetNewModuleLineToOpenAsSuccessReward( MersenneTwister Random, bool IncludeHumanStuff, bool IncludeZenithStuff, bool IncludeNeinzulStuff, bool IncludeSpireStuff )
    {
        List<TechType> possibleTechTypes = new List<TechType>();
        // The three bay modules join the pool for every race flag except Spire.
        if ( IncludeHumanStuff || IncludeNeinzulStuff || IncludeZenithStuff )
        {
            possibleTechTypes.Add( TechType.UnlockHeroBomberBayModule );
            possibleTechTypes.Add( TechType.UnlockHeroSlicerBayModule );
            possibleTechTypes.Add( TechType.UnlockHeroInterceptorBayModule );
        }
        if ( IncludeHumanStuff )
            possibleTechTypes.Add( TechType.UnlockHeroHeavyBeamModule );
        if ( IncludeHumanStuff || IncludeZenithStuff )
            possibleTechTypes.Add( TechType.UnlockHeroFlakModule );
        if ( IncludeZenithStuff )
            possibleTechTypes.Add( TechType.UnlockHeroHeatBeamModule );
        if ( IncludeZenithStuff || IncludeNeinzulStuff )
            possibleTechTypes.Add( TechType.UnlockHeroAcidJetModule );
        if ( IncludeZenithStuff || IncludeSpireStuff )
            possibleTechTypes.Add( TechType.UnlockHeroPolarizerModule );
        if ( IncludeZenithStuff || IncludeSpireStuff )
            possibleTechTypes.Add( TechType.UnlockHeroImpulseReactionModule );
        if ( IncludeZenithStuff || IncludeHumanStuff )
            possibleTechTypes.Add( TechType.UnlockHeroParalyzerModule );
        if ( IncludeNeinzulStuff || IncludeHumanStuff )
            possibleTechTypes.Add( TechType.UnlockHeroNanosubverterModule );
        if ( IncludeNeinzulStuff )
            possibleTechTypes.Add( TechType.UnlockHeroInsanityInducerModule );
        if ( IncludeNeinzulStuff || IncludeHumanStuff )
            possibleTechTypes.Add( TechType.UnlockHeroDoomAcceleratorModule );
        if ( IncludeNeinzulStuff || IncludeSpireStuff )
            possibleTechTypes.Add( TechType.UnlockHeroTranslocatorModule );
        if ( IncludeSpireStuff )
            possibleTechTypes.Add( TechType.UnlockHeroPhotonLanceModule );
        if ( IncludeSpireStuff || IncludeZenithStuff )
            possibleTechTypes.Add( TechType.UnlockHeroRailClusterModule );
        if ( IncludeSpireStuff || IncludeHumanStuff )
            possibleTechTypes.Add( TechType.UnlockHeroRailCannonModule );
        if ( IncludeSpireStuff )
            possibleTechTypes.Add( TechType.UnlockHeroPlasmaSiegeCannonModule );
        if ( IncludeHumanStuff )
            possibleTechTypes.Add( TechType.UnlockProjectedShadowAttackBooster );
        if ( IncludeZenithStuff || IncludeSpireStuff )
            possibleTechTypes.Add( TechType.UnlockProjectedShadowTachyonPulseEmitter );
        if ( IncludeNeinzulStuff )
            possibleTechTypes.Add( TechType.UnlockProjectedShadowDecoy );

        return this.Helper_GetRandomEligibleTechFrom( Random, possibleTechTypes );
    }

    /// <summary>
    /// Same selection as the module-line pool, but over the three modular fortress unlocks. The
    /// human flag adds nothing here, so a human-only call always returns TechType.None.
    /// </summary>
    public TechType GetNewNonChampionTechToOpenAsSuccessReward( MersenneTwister Random, bool IncludeHumanStuff, bool IncludeZenithStuff, bool IncludeNeinzulStuff, bool IncludeSpireStuff )
    {
        List<TechType> possibleTechTypes = new List<TechType>();
        if ( IncludeZenithStuff )
            possibleTechTypes.Add( TechType.UnlockModularZenithFortress );
        if ( IncludeNeinzulStuff )
            possibleTechTypes.Add( TechType.UnlockModularNeinzulFortress );
        if ( IncludeSpireStuff )
            possibleTechTypes.Add( TechType.UnlockModularSpireFortress );

        return this.Helper_GetRandomEligibleTechFrom( Random, possibleTechTypes );
    }

    /// <summary>
    /// Shuffles the pool three times with the given generator, then returns the first entry in
    /// shuffled order that no human player owns and whose prerequisite, if any, is already owned.
    /// Returns TechType.None when nothing qualifies.
    /// </summary>
    private TechType Helper_GetRandomEligibleTechFrom( MersenneTwister Random, List<TechType> PossibleTechTypes )
    {
        Configuration.Randomize( PossibleTechTypes, Random );
        Configuration.Randomize( PossibleTechTypes, Random );
        Configuration.Randomize( PossibleTechTypes, Random );

        for ( int i = 0; i < PossibleTechTypes.Count; i++ )
        {
            TechType candidateTech = PossibleTechTypes[ i ];
            if ( this.GetDoPlayersHaveTechAlready( candidateTech ) )
                continue; //already unlocked

            // Tech prototypes are indexed by the enum's integer value.
            Tech techRef = DatabaseContent.TechPrototypes[ (int)candidateTech ];
            // A tech whose prerequisite no human player has is passed over on this call, but can
            // be picked on a later call once the prerequisite is granted.
            if ( techRef.Prerequisite != TechType.None &&
                 this.GetDoPlayersHaveTechAlready( techRef.Prerequisite ) == false )
                continue;

            return candidateTech;
        }
        return TechType.None; //uh oh, all done!
    }

    /// <summary>
    /// True if any non-AI player owns the tech; the check is shared across players, not made for
    /// one player.
    /// </summary>
    public bool GetDoPlayersHaveTechAlready( TechType TechType )
    {
        for ( int i = 0; i < Game.Instance.players.Length; i++ )
        {
            Player player = Game.Instance.players[ i ];
            if ( player.Type == PlayerType.AI )
                continue;
            if ( player.UnlockedTechTypes.Contains( TechType ) == false )
                continue;
            return true; //got our tech!
        }
        return false;
    }

    /// <summary>
    /// The highest champion level is taken before the grant, so AltProgress_CheckForLevelUpReward
    /// can reward every level this grant crosses.
    /// </summary>
    public void GrantBonusExperienceToAllChampions( int XP )
    {
        int previousLevel = this.GetHighestLevelOfChampion();

        for ( int i = 0; i < Game.Instance.players.Length; i++ )
        {
            Player player = Game.Instance.players[ i ];
            if ( player.Type == PlayerType.AI )
                continue;
            // Players that the Player class says should not get experience are skipped.
            if ( player.GetShouldReceiveExperiencePoints() == false )
                continue;
            player.GainExperience( XP );
        }

        // Level-up rewards exist only when the alternate progress option is above zero.
        if ( Game.Instance.Options.AIMinorFactions[ (int)AIMinorFaction.ChampionAltProgress ] > 0 )
            this.AltProgress_CheckForLevelUpReward( previousLevel );
    }

    /// <summary>
    /// Walks every level from previousLevel+1 up to the new highest level and applies that level's
    /// reward, so a grant that jumps several levels pays each of them. Example: going from level 1
    /// to 5 visits 2, 3, 4 and 5; level 2 opens a module line, level 4 opens a hull race, and 3 and
    /// 5 have no case.
    /// </summary>
    private void AltProgress_CheckForLevelUpReward( int previousLevel )
    {
        int newLevel = this.GetHighestLevelOfChampion();
        // The option's value also gates rewards: at level 8, for example, a starbase spawns only
        // at 5 or more, while at level 19, 2 or more is enough.
        int colonyShipsSetting = Game.Instance.Options.AIMinorFactions[ (int)AIMinorFaction.ChampionAltProgress ];
        for ( int level = previousLevel+1; level <= newLevel; level++ )
        {
            switch ( level )
            {
                case 2:
                    AltProgress_TryToGrantNewModuleLine( level );
                    break;
                case 4:
                    this.AltProgress_TryGrantHullRace( level );
                    break;
                case 6:
                    AltProgress_TryToGrantNewModuleLine( level );
                    break;
                case 8:
                    if ( colonyShipsSetting >= 5 )
                        this.AltProgress_SpawnOneRandomSplinterFactionOnFirstPlayerHomeworld( level );
                    break;
                // Hull-size rewards pass a fixed mark rather than the level: level 10 gives mark
                // 2, level 31 gives mark 3 and level 52 gives mark 4.
                case 10:
                    this.AltProgress_TryGrantHullSize( 2 );
                    break;
                case 13:
                    AltProgress_TryToGrantNewModuleLine( level );
                    break;
                case 16:
                    if ( colonyShipsSetting >= 3 )
                        this.AltProgress_GrantOneRandomModFortType( level );
                    break;
                case 19:
                    if ( colonyShipsSetting >= 2 )
                        this.AltProgress_SpawnOneRandomSplinterFactionOnFirstPlayerHomeworld( level );
                    break;
                case 22:
                    AltProgress_TryToGrantNewModuleLine( level );
                    break;
                case 25:
                    this.AltProgress_TryGrantHullRace( level );
                    break;
                case 28:
                    AltProgress_TryToGrantNewModuleLine( level );
                    break;
                case 31:
                    this.AltProgress_TryGrantHullSize( 3 );
                    break;
                case 34:
                    if ( colonyShipsSetting >= 5 )
                        this.AltProgress_SpawnOneRandomSplinterFactionOnFirstPlayerHomeworld( level );
                    break;
                case 37:
                    AltProgress_TryToGrantNewModuleLine( level );
                    break;
                case 40:
                    if ( colonyShipsSetting >= 4 )
                        this.AltProgress_GrantOneRandomModFortType( level );
                    break;
                case 43:
                    if ( colonyShipsSetting >= 4 )
                        this.AltProgress_SpawnOneRandomSplinterFactionOnFirstPlayerHomeworld( level );
                    break;
                case 46:
                    AltProgress_TryToGrantNewModuleLine( level );
                    break;
                case 49:
                    this.AltProgress_TryGrantHullRace( level );
                    break;
                case 52:
                    this.AltProgress_TryGrantHullSize( 4 );
                    break;
                case 55:
                    AltProgress_TryToGrantNewModuleLine( level );
                    break;
                case 58:
                    if ( colonyShipsSetting >= 5 )
                        this.AltProgress_GrantOneRandomModFortType( level );
                    break;
                case 61:
                    if ( colonyShipsSetting >= 5 )
                        this.AltProgress_SpawnOneRandomSplinterFactionOnFirstPlayerHomeworld( level );
                    break;
                // From level 64 on, every third level up to 100 opens another module line, as long
                // as one is left.
                case 64:
                case 67:
                case 70:
                case 73:
                case 76:
                case 79:
                case 82:
                case 85:
                case 88:
                case 91:
                case 94:
                case 97:
                case 100:
                    AltProgress_TryToGrantNewModuleLine( level );
                    break;
            }
        }
    }

    /// <summary>
    /// Adds the knowledge to each non-AI player that should receive it. With the alternate progress
    /// option on, it also grants the same amount times the option value as champion experience: 500
    /// knowledge at option value 3 gives 1500 XP, which can then trigger level-up rewards.
    /// </summary>
    public void GrantBonusKnowledgeToAllNonChampions( int Knowledge )
    {
        for ( int i = 0; i < Game.Instance.players.Length; i++ )
        {
            Player player = Game.Instance.players[ i ];
            if ( player.Type == PlayerType.AI )
                continue;
            if ( player.GetShouldReceiveKnowledge() == false )
                continue;
            player.StoredKnowledge += Knowledge;
        }

        if ( Game.Instance.Options.AIMinorFactions[ (int)AIMinorFaction.ChampionAltProgress ] > 0 )
            Instance.GrantBonusExperienceToAllChampions( Knowledge * Game.Instance.Options.AIMinorFactions[ (int)AIMinorFaction.ChampionAltProgress ] );
    }

    /// <summary>
    /// Opens one random non-human race that has no hull yet, then unlocks hulls up to the highest
    /// mark already owned, for humans and for every race now flagged. Example: if Zenith hulls are
    /// owned and the others are not, the pick is between Neinzul and Spire. If all three races are
    /// already open, no race is added, but missing lower hulls are still filled in.
    /// </summary>
    public void AltProgress_TryGrantHullRace( int ForLevel )
    {
        // Seeded from the level plus the map seed shifted right by one bit, so the same level on
        // the same map always makes the same choice.
        MersenneTwister Random = new MersenneTwister( ForLevel + (Game.Instance.MapRandomSeed>>1) );
        int highestChampionLevelUnlocked = this.GetHighestChampionMarkUnlocked();

        bool zenithHullsUnlocked, neinzulHullsUnlocked, spireHullsUnlocked;
        GetUnlockStateOfNonHumanHulls( 
            out zenithHullsUnlocked,
            out neinzulHullsUnlocked,
            out spireHullsUnlocked );

        // Codes used by the switch below: 1 is Zenith, 2 is Neinzul and 3 is Spire.
        List<int> candidates = new List<int>(); //1 zenith, 2 neinzul, 3 spire

        if ( !zenithHullsUnlocked )
            candidates.Add( 1 );
        if ( !neinzulHullsUnlocked )
            candidates.Add( 2 );
        if ( !spireHullsUnlocked )
            candidates.Add( 3 );

        if ( candidates.Count > 0 )
        {
            switch ( candidates[ Random.Next( 0, candidates.Count ) ] )
            {
                case 1: zenithHullsUnlocked = true; break;
                case 2: neinzulHullsUnlocked = true; break;
                case 3: spireHullsUnlocked = true; break;
            }
        }
        bool alreadyOpenedAHull = this.UnlockAllLockedHullsOfTheseRacesUpToThisMark( true,
                                                                                     zenithHullsUnlocked,
                                                                                     neinzulHullsUnlocked,
                                                                                     spireHullsUnlocked,
                                                                                     highestChampionLevelUnlocked );
    }

    /// <summary>
    /// Raises hull marks up to NewMarkLevel for humans and for each non-human race that already has
    /// a hull, without opening any new race.
    /// </summary>
    public void AltProgress_TryGrantHullSize( int NewMarkLevel )
    {
        int highestChampionLevelUnlocked = NewMarkLevel;

        bool zenithHullsUnlocked, neinzulHullsUnlocked, spireHullsUnlocked;
        GetUnlockStateOfNonHumanHulls( 
            out zenithHullsUnlocked,
            out neinzulHullsUnlocked,
            out spireHullsUnlocked );

        Instance.UnlockAllLockedHullsOfTheseRacesUpToThisMark( true,
                                                               zenithHullsUnlocked,
                                                               neinzulHullsUnlocked,
                                                               spireHullsUnlocked,
                                                               highestChampionLevelUnlocked );
    }

    /// <summary>
    /// Picks one module line from the human pool plus the pools of races whose hulls are open, and
    /// grants it as a hero tech if any is left.
    /// </summary>
    private static void AltProgress_TryToGrantNewModuleLine( int ForLevel )
    {
        MersenneTwister Random = new MersenneTwister( ForLevel + (Game.Instance.MapRandomSeed>>1) );

        bool zenithHullsUnlocked, neinzulHullsUnlocked, spireHullsUnlocked;
        GetUnlockStateOfNonHumanHulls( 
            out zenithHullsUnlocked,
            out neinzulHullsUnlocked,
            out spireHullsUnlocked );

        TechType possibleNewBit = Instance.GetNewModuleLineToOpenAsSuccessReward( Random, true, zenithHullsUnlocked, neinzulHullsUnlocked, spireHullsUnlocked );
        if ( possibleNewBit != TechType.None )
            Instance.Helper_DoTechUnlockForAllHumanPlayers( possibleNewBit, true, false );
    }

    /// <summary>
    /// Picks one modular fortress type from all three races and grants it as a non-hero tech, so
    /// the unlock message goes to players who start with a home command station.
    /// </summary>
    private void AltProgress_GrantOneRandomModFortType( int ForLevel )
    {
        MersenneTwister Random = new MersenneTwister( ForLevel + (Game.Instance.MapRandomSeed>>1) );
        TechType possibleNewBit = this.GetNewNonChampionTechToOpenAsSuccessReward( Random, true, true, true, true );
        if ( possibleNewBit != TechType.None )
            Instance.Helper_DoTechUnlockForAllHumanPlayers( possibleNewBit, false, false );
    }

    /// <summary>
    /// Spawns one of five large starbase types on the planet of the human home command station.
    /// Types already on that planet or already spawned this session are skipped. Nothing happens
    /// when there is no home station, no planet or no candidate left.
    /// </summary>
    private void AltProgress_SpawnOneRandomSplinterFactionOnFirstPlayerHomeworld( int ForLevel )
    {
        MersenneTwister Random = new MersenneTwister( ForLevel + (Game.Instance.MapRandomSeed>>1) );

        List<ForegroundObjectType> possibleFactions = new List<ForegroundObjectType>();
        possibleFactions.Add( ForegroundObjectType.HumanMinerStarbaseLarge );
        possibleFactions.Add( ForegroundObjectType.HumanResistanceStarbaseLarge );
        possibleFactions.Add( ForegroundObjectType.ZenithRefugeeStarbaseLarge );
        possibleFactions.Add( ForegroundObjectType.NeinzulMournerStarbaseLarge );
        possibleFactions.Add( ForegroundObjectType.GraySpireStarbaseLarge );

        ForegroundObject humanHQ = EventAttackLogic.Instance.GetHumanHomeCommandStation();
        if ( humanHQ == null )
            return;
        Planet humanStartingPlanet = humanHQ.CurrentPlanet;
        if ( humanStartingPlanet == null )
            return;

        List<ForegroundObjectType> candidates = new List<ForegroundObjectType>();
        for ( int i = 0; i < possibleFactions.Count; i++ )
        {
            ForegroundObjectType type = possibleFactions[ i ];
            if ( humanStartingPlanet.GetCountOfType( type ) > 0 )
                continue; //don't add it--already present!
            if ( this.OtherSplinterFactionsGrantedThisSession.Contains( type ) )
                continue;
            candidates.Add( type );
        }
        if ( candidates.Count <= 0 )
            return; //no candidates to spawn!

        ForegroundObjectType toSpawn = candidates[ Random.Next( 0, candidates.Count ) ];
        ForegroundUnitTypeImmutable unitType = DatabaseContent.ImmutableUnitTypes[ (int)toSpawn ];

        int HighCommandID = -97;

        // Only the host issues the buy command, which places the starbase at the command station's
        // centre for that station's owner. Every caller still records the type and shows the
        // message.
        if ( Game.Instance.IsGameHostNonSim )
        {
            GameCommand gc = GameCommand.Create( GameCommandType.AIBuyShip, false );
            gc.Fill( -1, (int)toSpawn, humanHQ.UnitData.Player.Number, humanStartingPlanet.PlanetNumber, humanHQ.LocationCenter.X, humanHQ.LocationCenter.Y, HighCommandID );
            Game.Instance.RequestGameCommand( gc );
        }	

        // Recording the type keeps later levels in this session from picking it again.
        OtherSplinterFactionsGrantedThisSession.Add( toSpawn );

        // The localized format receives the unit type name and then the planet name.
        ZenmevelGUIManager.Instance.AddLocalMessage( new TextLine( "", 
                                                     String.Format( 
                                                       Language.Current.GetValue( "AltProgressAlliedStarbaseSpawn" ),
                                                       unitType.TypeName,
                                                       humanStartingPlanet.Name ), 
                                                     FontType.ChatText, ColorMath.Gold ) );
    }

    /// <summary>
    /// Sums the foldout count each successful scenario reports for this player. Failed and
    /// unfinished scenarios add nothing, and a null player gives 0.
    /// </summary>
    public int GetFoldoutCountControlledByPlayer( ForegroundObjectType Type, Player Player )
    {
        if ( Player == null )
            return 0;

        int result = 0;
        for ( int i = 0; i < this.ScenariosInCurrentGame.Count; i++ )
        {
            OffroadScenario scenario = this.ScenariosInCurrentGame[ i ];
            if ( scenario.GetHasBeenCompletedSuccessfully() == false )
                continue;

            result += scenario.GetFoldoutCountControlledByPlayer( Type, Player );
        }
        return result;
    }

    /// <summary>
    /// Starts at one, adds one step per successful scenario and a larger step for each champion
    /// beyond the first, then scales the sum by the highest hull mark owned. Example: 2 wins and 3
    /// champions give One + 2×FromParts(0,100) + 2×FromParts(0,350), which is then multiplied by
    /// the mark 3 factor if cruisers are owned. In testing mode, both the win count and the mark
    /// come from fixed test values.
    /// </summary>
    public FInt GetGeneralOffroadScenarioDifficultyMultiplier()
    {
        FInt result = Mat.One;
            int champCount = this.GetNumberOfChampionsInGame();

        int gameWinCount = this.GetNumberOfScenariosCompletedSuccessfully();
        // When a scenario type is under test, its balance-test win count replaces the real one.
        if ( OffroadScenarioTypeData.TESTING_THIS_SCENARIO_TYPE != OffroadScenarioType.ScenarioNotYetSelected &&
             OffroadScenarioTypeData.TESTING_THIS_SCENARIO_TYPE != OffroadScenarioType.Length )
            gameWinCount = OffroadScenarioTypeData.Lookup[ (int)OffroadScenarioTypeData.TESTING_THIS_SCENARIO_TYPE ].TestOnly_BalanceTestAssumeThisManyPreviousWins;

        result += (gameWinCount * FInt.FromParts( 0, 100 ));
        if ( champCount > 1 )
            result += ((champCount-1) * FInt.FromParts( 0, 350 ));

        int highestMarkTier = this.GetHighestChampionMarkUnlocked();
        if ( OffroadScenarioTypeData.TESTING_THIS_SCENARIO_TYPE != OffroadScenarioType.ScenarioNotYetSelected &&
             OffroadScenarioTypeData.TESTING_THIS_SCENARIO_TYPE != OffroadScenarioType.Length )
            highestMarkTier = 3; //3 is A BIT easy, but better than the default

        // Mark 1 leaves the sum unscaled, and so does any value outside 1 to 4.
        switch ( highestMarkTier )
        {
            case 1:
                break;
            case 2:
                result *= FInt.FromParts( 1, 600 );
                break;
            case 3:
                result *= FInt.FromParts( 2, 200 );
                break;
            //this only comes from the dev menu stuff, so just give it more difficulty, don't worry about the exact numbers
            case 4:
                result *= FInt.FromParts( 2, 800 );
                break;
        }
        return result;
    }

    /// <summary>
    /// Counts hero ships that sit on a planet, for players whose role is FreeAgent or
    /// NormalAndFreeAgent; ships with no current planet are skipped. Player type is not checked
    /// here.
    /// </summary>
    public int GetNumberOfChampionsInGame()
    {
        int result = 0;
        for ( int i = 0; i < Game.Instance.players.Length; i++ )
        {
            Player player = Game.Instance.players[ i ];
            if ( player.HumanPlayerRole != HumanPlayerRole.FreeAgent &&
                 player.HumanPlayerRole != HumanPlayerRole.NormalAndFreeAgent )
                continue;
            for ( int j = 0; j < player.HumanHeroShips.Count; j++ )
            {
                ForegroundObject fo = player.HumanHeroShips[ j ];
                if ( fo.CurrentPlanet == null )
                    continue; //uh...
                result++;
            }
        }
        return result;
    }

    /// <summary>
    /// Maps the number of concluded scenarios, won or lost, onto a hull mark using the three
    /// thresholds above. Example: 0 gives 1, 3 gives 2, 5 gives 3, and 8 or more gives 4.
    /// </summary>
    public int GetHighestChampionMarkThatShouldBeRewarded()
    {
        var winCount = this.GetNumberOfScenariosCompletedSuccessfullyOrUnsuccessfully();
        if ( winCount < OffroadScenarioLogic.DO_NOT_GRANT_DESTROYER_UNTIL_COMPLETED_SCENARIO_COUNT )
            return 1;
        else if ( winCount < OffroadScenarioLogic.DO_NOT_GRANT_CRUISER_UNTIL_COMPLETED_SCENARIO_COUNT )
            return 2;
        else if ( winCount < OffroadScenarioLogic.DO_NOT_GRANT_BATTLESHIP_UNTIL_COMPLETED_SCENARIO_COUNT )
            return 3;
        return 4;
    }

    /// <summary>
    /// Returns the highest hull mark any human player owns for any race: 4 for a battleship, 3 for
    /// a cruiser, 2 for a destroyer, and 1 otherwise. Frigates are not checked.
    /// </summary>
    public int GetHighestChampionMarkUnlocked()
    {
        if ( this.GetDoPlayersHaveTechAlready( TechType.UnlockHeroHumanBattleship ) ||
             this.GetDoPlayersHaveTechAlready( TechType.UnlockHeroZenithBattleship ) ||
             this.GetDoPlayersHaveTechAlready( TechType.UnlockHeroNeinzulBattleship ) ||
             this.GetDoPlayersHaveTechAlready( TechType.UnlockHeroSpireBattleship ) )
            return 4;
        else if ( this.GetDoPlayersHaveTechAlready( TechType.UnlockHeroHumanCruiser ) ||
             this.GetDoPlayersHaveTechAlready( TechType.UnlockHeroZenithCruiser ) ||
             this.GetDoPlayersHaveTechAlready( TechType.UnlockHeroNeinzulCruiser ) ||
             this.GetDoPlayersHaveTechAlready( TechType.UnlockHeroSpireCruiser ) )
            return 3;
        else if ( this.GetDoPlayersHaveTechAlready( TechType.UnlockHeroHumanDestroyer ) ||
             this.GetDoPlayersHaveTechAlready( TechType.UnlockHeroZenithDestroyer ) ||
             this.GetDoPlayersHaveTechAlready( TechType.UnlockHeroNeinzulDestroyer ) ||
             this.GetDoPlayersHaveTechAlready( TechType.UnlockHeroSpireDestroyer ) )
            return 2;

        return 1;
    }

    /// <summary>
    /// Returns TRUE if ANY new hulls were granted at all
    /// </summary>
    public bool UnlockAllLockedHullsOfTheseRacesUpToThisMark( bool IncludeHuman, bool IncludeZenith, bool IncludeNeinzul, bool IncludeSpire, int HighestMark )
    {
        // For each included race, unlocks every hull from HighestMark down to the destroyer, plus
        // the frigate for non-human races. The race's own running result is passed as the message
        // suppressor, so only the first newly granted hull of each race shows a message. Example:
        // HighestMark 3 with Zenith included grants the Zenith cruiser, destroyer and frigate.
        bool atLeastOneUnlocked = false;

        if ( IncludeHuman )
        {
            bool unlocked = false;
            if ( HighestMark >= 4 )
                unlocked |= this.Helper_DoTechUnlockForAllHumanPlayers( TechType.UnlockHeroHumanBattleship, true, unlocked );
            if ( HighestMark >= 3 )
                unlocked |= this.Helper_DoTechUnlockForAllHumanPlayers( TechType.UnlockHeroHumanCruiser, true, unlocked );
            if ( HighestMark >= 2 )
                unlocked |= this.Helper_DoTechUnlockForAllHumanPlayers( TechType.UnlockHeroHumanDestroyer, true, unlocked );

            atLeastOneUnlocked |= unlocked;
        }
        if ( IncludeZenith )
        {
            bool unlocked = false;
            if ( HighestMark >= 4 )
                unlocked |= this.Helper_DoTechUnlockForAllHumanPlayers( TechType.UnlockHeroZenithBattleship, true, unlocked );
            if ( HighestMark >= 3 )
                unlocked |= this.Helper_DoTechUnlockForAllHumanPlayers( TechType.UnlockHeroZenithCruiser, true, unlocked );
            if ( HighestMark >= 2 )
                unlocked |= this.Helper_DoTechUnlockForAllHumanPlayers( TechType.UnlockHeroZenithDestroyer, true, unlocked );
            //ALWAYS give these frigates
            unlocked |= this.Helper_DoTechUnlockForAllHumanPlayers( TechType.UnlockHeroZenithFrigate, true, unlocked );

            atLeastOneUnlocked |= unlocked;
        }
        if ( IncludeNeinzul )
        {
            bool unlocked = false;
            if ( HighestMark >= 4 )
                unlocked |= this.Helper_DoTechUnlockForAllHumanPlayers( TechType.UnlockHeroNeinzulBattleship, true, unlocked );
            if ( HighestMark >= 3 )
                unlocked |= this.Helper_DoTechUnlockForAllHumanPlayers( TechType.UnlockHeroNeinzulCruiser, true, unlocked );
            if ( HighestMark >= 2 )
                unlocked |= this.Helper_DoTechUnlockForAllHumanPlayers( TechType.UnlockHeroNeinzulDestroyer, true, unlocked );
            //ALWAYS give these frigates
            unlocked |= this.Helper_DoTechUnlockForAllHumanPlayers( TechType.UnlockHeroNeinzulFrigate, true, unlocked );

            atLeastOneUnlocked |= unlocked; 
        }
        if ( IncludeSpire )
        {
            bool unlocked = false;
            if ( HighestMark >= 4 )
                unlocked |= this.Helper_DoTechUnlockForAllHumanPlayers( TechType.UnlockHeroSpireBattleship, true, unlocked );
            if ( HighestMark >= 3 )
                unlocked |= this.Helper_DoTechUnlockForAllHumanPlayers( TechType.UnlockHeroSpireCruiser, true, unlocked );
            if ( HighestMark >= 2 )
                unlocked |= this.Helper_DoTechUnlockForAllHumanPlayers( TechType.UnlockHeroSpireDestroyer, true, unlocked );
            //ALWAYS give these frigates
            unlocked |= this.Helper_DoTechUnlockForAllHumanPlayers( TechType.UnlockHeroSpireFrigate, true, unlocked );

            atLeastOneUnlocked |= unlocked;
        }
        return atLeastOneUnlocked;
    }

    /// <summary>
    /// Grants the tech to every non-AI player who lacks it, and returns true if at least one player
    /// received it. Unless SuppressShowMessage is set, hero techs show a message to players who
    /// receive experience, and other techs to players who start with a home command station.
    /// </summary>
    public bool Helper_DoTechUnlockForAllHumanPlayers( TechType UnlockToGrant, bool IsHeroTech, bool SuppressShowMessage )
    {
        bool result = false;
        for ( int i = 0; i < Game.Instance.players.Length; i++ )
        {
            Player player = Game.Instance.players[ i ];
            if ( player.Type == PlayerType.AI )
                continue;
            if ( player.UnlockedTechTypes.Contains( UnlockToGrant ) )
                continue; //already got it

            bool showLocalMessage = false;
            if ( !SuppressShowMessage )
            {
                if ( IsHeroTech && player.GetShouldReceiveExperiencePoints() )
                    showLocalMessage = true;
                if ( !IsHeroTech && player.GetStartsWithHumanHomeCommandStation() )
                    showLocalMessage = true;
            }

            player.ResearchTech( UnlockToGrant, true, showLocalMessage, false );
            result = true; //we unlocked a new one!                
        }
        return result;
    }

    /// <summary>
    /// Highest experience level among non-AI players, never below 1.
    /// </summary>
    public int GetHighestLevelOfChampion()
    {
        int result = 1;
        for ( int i = 0; i < Game.Instance.players.Length; i++ )
        {
            Player player = Game.Instance.players[ i ];
            if ( player.Type == PlayerType.AI )
                continue;
            if ( player.ExperienceLevel > result )
                result = player.ExperienceLevel;
        }
        return result;
    }

    #endregion level up logic

    /// <summary>
    /// In testing mode, returns a fixed +1 or -1 for the nine listed faction types. Otherwise it
    /// adds or subtracts one for each concluded scenario involving the faction, with the sign set
    /// by the outcome and the faction's side. Example: for HumanMiner, one won
    /// HumanMinersVsHumanMarauders and one lost BrawlRoyale give +1 - 1 = 0. The time cutoff works
    /// as in the typed success count.
    /// </summary>
    public int GetSplinterFactionStrengthModifierFromPreviousScenarioConclusions( SplinterFactionType SplinterFactionType, int OnlyCountIfConcludedBeforeGameSecond )
    {
        // Here any type other than ScenarioNotYetSelected counts as testing mode.
        if ( OffroadScenarioTypeData.TESTING_THIS_SCENARIO_TYPE != OffroadScenarioType.ScenarioNotYetSelected )
        {
            switch ( SplinterFactionType )
            {
                case SplinterFactionType.HumanMiner:
                case SplinterFactionType.ZenithRefugee:
                case SplinterFactionType.NeinzulMourner:
                case SplinterFactionType.GraySpire:
                case SplinterFactionType.HumanResistance:
                    return 1;

                case SplinterFactionType.HumanMarauder:
                case SplinterFactionType.NeinzulAstrid:
                case SplinterFactionType.DarkSpire:
                case SplinterFactionType.ZenithArchitect:
                    return -1;
            }
        }

        var result = 0;
        for ( int i = 0; i < this.ScenariosInCurrentGame.Count; i++ )
        {
            OffroadScenario scenario = this.ScenariosInCurrentGame[ i ];
            if ( scenario.GetHasBeenCompletedSuccessfully() == false &&
                 scenario.GetHasBeenCompletedUnsuccessfully() == false )
                continue;
            if ( OnlyCountIfConcludedBeforeGameSecond >= 0 &&
                 scenario.GameSecondConcluded > OnlyCountIfConcludedBeforeGameSecond )
                continue;

            // Read after the concluded filter, so false here means a failure, not an unfinished
            // scenario.
            bool success = scenario.GetHasBeenCompletedSuccessfully();

            switch ( SplinterFactionType )
            {
                case SplinterFactionType.HumanMiner:
                    switch ( scenario.TypeData.Type )
                    {
                        case OffroadScenarioType.HumanMinersVsHumanMarauders:
                        case OffroadScenarioType.HumanMinersAndZenithRefugeesAndGraySpireVsHumanMaraudersAndNeinzulAstrids:
                        case OffroadScenarioType.BrawlRoyale:
                            if ( success )
                                result++;
                            else
                                result--;
                            break;
                    }
                    break;
                // Factions on this side move the opposite way: a won scenario lowers their
                // strength and a lost one raises it.
                case SplinterFactionType.HumanMarauder:
                    switch ( scenario.TypeData.Type )
                    {
                        case OffroadScenarioType.HumanMinersVsHumanMarauders:
                        case OffroadScenarioType.HumanMinersAndZenithRefugeesAndGraySpireVsHumanMaraudersAndNeinzulAstrids:
                        case OffroadScenarioType.BrawlRoyale:
                            if ( success )
                                result--;
                            else
                                result++;
                            break;
                    }
                    break;
                case SplinterFactionType.HumanResistance:
                    switch ( scenario.TypeData.Type )
                    {
                        case OffroadScenarioType.HumanRebelsRoamingEnclaveRescue:
                        case OffroadScenarioType.HumanRebelsAndNeinzulMournersVsZenithArchitectsAndDarkSpire:
                        case OffroadScenarioType.BrawlRoyale:
                            if ( success )
                                result++;
                            else
                                result--;
                            break;
                    }
                    break;
                case SplinterFactionType.ZenithRefugee:
                    switch ( scenario.TypeData.Type )
                    {
                        case OffroadScenarioType.ZenithRefugeesVsNeinzulAstridsVsDarkSpire:
                        case OffroadScenarioType.ZenithRefugeesVZenithArchitectsAndColonyShips:
                        case OffroadScenarioType.HumanMinersAndZenithRefugeesAndGraySpireVsHumanMaraudersAndNeinzulAstrids:
                        case OffroadScenarioType.BrawlRoyale:
                            if ( success )
                                result++;
                            else
                                result--;
                            break;
                    }
                    break;
                case SplinterFactionType.ZenithArchitect:
                    switch ( scenario.TypeData.Type )
                    {
                        case OffroadScenarioType.GraySpireArcade:
                        case OffroadScenarioType.ZenithRefugeesVZenithArchitectsAndColonyShips:
                        case OffroadScenarioType.HumanRebelsAndNeinzulMournersVsZenithArchitectsAndDarkSpire:
                        case OffroadScenarioType.BrawlRoyale:
                            if ( success )
                                result--;
                            else
                                result++;
                            break;
                    }
                    break;
                case SplinterFactionType.NeinzulMourner:
                    switch ( scenario.TypeData.Type )
                    {
                        case OffroadScenarioType.MournersArcade:
                        case OffroadScenarioType.HumanRebelsAndNeinzulMournersVsZenithArchitectsAndDarkSpire:
                        case OffroadScenarioType.BrawlRoyale:
                            if ( success )
                                result++;
                            else
                                result--;
                            break;
                    }
                    break;
                case SplinterFactionType.NeinzulAstrid:
                    switch ( scenario.TypeData.Type )
                    {
                        case OffroadScenarioType.ZenithRefugeesVsNeinzulAstridsVsDarkSpire:
                        case OffroadScenarioType.HumanMinersAndZenithRefugeesAndGraySpireVsHumanMaraudersAndNeinzulAstrids:
                        case OffroadScenarioType.BrawlRoyale:
                            if ( success )
                                result--;
                            else
                                result++;
                            break;
                    }
                    break;
                case SplinterFactionType.GraySpire:
                    switch ( scenario.TypeData.Type )
                    {
                        case OffroadScenarioType.GraySpireArcade:
                        case OffroadScenarioType.HumanMinersAndZenithRefugeesAndGraySpireVsHumanMaraudersAndNeinzulAstrids:
                        case OffroadScenarioType.BrawlRoyale:
                            if ( success )
                                result++;
                            else
                                result--;
                            break;
                    }
                    break;
                case SplinterFactionType.DarkSpire:
                    switch ( scenario.TypeData.Type )
                    {
                        case OffroadScenarioType.ZenithRefugeesVsNeinzulAstridsVsDarkSpire:
                        case OffroadScenarioType.HumanRebelsAndNeinzulMournersVsZenithArchitectsAndDarkSpire:
                        case OffroadScenarioType.BrawlRoyale:
                            if ( success )
                                result--;
                            else
                                result++;
                            break;
                    }
                    break;
            }
        }
        return result;
    }

    /// <summary>
    /// Applies all rewards of a won scenario in a fixed order: hulls, then module lines, then
    /// fortress techs, then champion experience and non-champion knowledge. The generator is seeded
    /// from the first planet number and the map seed, so repeated calls for the same scenario make
    /// the same picks.
    /// </summary>
    public static void GiveSuccessRewards( OffroadScenarioType FromType,
                                           int FirstPlanetNumber,
                                           int NumberOfNewModuleLines,
                                           int NumberOfNewNonChampionTechs,
                                           FInt RewardScale,
                                           bool IncludeHumanStuff,
                                           bool IncludeZenithStuff,
                                           bool IncludeNeinzulStuff,
                                           bool IncludeSpireStuff )
    {
        // Concluding the scenario type under test switches on give-everything mode from here on,
        // since nothing in this class resets it.
        if ( OffroadScenarioLogic.DEBUG_GIVE_EVERYTHING == false &&
             OffroadScenarioTypeData.TESTING_THIS_SCENARIO_TYPE == FromType &&
             OffroadScenarioTypeData.TESTING_THIS_SCENARIO_TYPE != OffroadScenarioType.ScenarioNotYetSelected )
            OffroadScenarioLogic.DEBUG_GIVE_EVERYTHING = true;

        MersenneTwister Random = new MersenneTwister( FirstPlanetNumber + (Game.Instance.MapRandomSeed>>1) );

        TechType possibleNewBit;

        // BrawlRoyale always rewards up to battleships. Other types reach mark 4 only if someone
        // already owns a battleship. Example: 9 concluded scenarios give mark 4, but if cruisers
        // are the best hull owned, the mark is capped at 3.
        int highestRewardMark = Instance.GetHighestChampionMarkThatShouldBeRewarded();
        if ( FromType == OffroadScenarioType.BrawlRoyale )
            highestRewardMark = 4;
        else
        {
            if ( highestRewardMark > 3 )
            {
                if ( Instance.GetHighestChampionMarkUnlocked() <= 3 )
                    highestRewardMark = 3; //cap it, because no one has apparently progressed much, so the new unlocks are like, eh
            }
        }

        // Overrides the caller's limits after the mark has been computed, so debug mode always
        // ends at mark 4 with every race included and 50 picks of each kind.
        if ( OffroadScenarioLogic.DEBUG_GIVE_EVERYTHING )
        {
            highestRewardMark = 4;
            IncludeHumanStuff = true;
            IncludeNeinzulStuff = true;
            IncludeSpireStuff = true;
            IncludeZenithStuff = true;
            NumberOfNewModuleLines = 50;
            NumberOfNewNonChampionTechs = 50;
        }

        bool zenithHullsUnlocked, neinzulHullsUnlocked, spireHullsUnlocked;
        GetUnlockStateOfNonHumanHulls( 
            out zenithHullsUnlocked,
            out neinzulHullsUnlocked,
            out spireHullsUnlocked );

        // Races the scenario includes get their hulls opened even if none was owned yet, and races
        // already started are topped up to the reward mark as well.
        zenithHullsUnlocked |= IncludeZenithStuff;
        neinzulHullsUnlocked |= IncludeNeinzulStuff;
        spireHullsUnlocked |= IncludeSpireStuff;

        //always do the Hull unlocks first
        bool alreadyOpenedAHull = Instance.UnlockAllLockedHullsOfTheseRacesUpToThisMark( true, 
                                                                                    zenithHullsUnlocked,
                                                                                    neinzulHullsUnlocked,
                                                                                    spireHullsUnlocked, 
                                                                                    highestRewardMark );
        // Humans are always included, so this extra line only happens when every eligible hull up
        // to the mark was already owned.
        if ( alreadyOpenedAHull == false )
            NumberOfNewModuleLines += 1; //REALLY bad to gain 0 hulls, so grant an extra module line if need be

        // Every pick draws from the same generator, and a granted line counts as owned afterwards,
        // so later iterations pick different lines. Once the pool is exhausted, TechType.None
        // comes back and the loop grants nothing more.
        for ( int i = 0; i < NumberOfNewModuleLines; i++ )
        {
            possibleNewBit = Instance.GetNewModuleLineToOpenAsSuccessReward( Random, IncludeHumanStuff, IncludeZenithStuff, IncludeNeinzulStuff, IncludeSpireStuff );
            if ( possibleNewBit != TechType.None )
                Instance.Helper_DoTechUnlockForAllHumanPlayers( possibleNewBit, true, false );
        }
        for ( int i = 0; i < NumberOfNewNonChampionTechs; i++ )
        {
            possibleNewBit = Instance.GetNewNonChampionTechToOpenAsSuccessReward( Random, IncludeHumanStuff, IncludeZenithStuff, IncludeNeinzulStuff, IncludeSpireStuff );
            if ( possibleNewBit != TechType.None )
                Instance.Helper_DoTechUnlockForAllHumanPlayers( possibleNewBit, false, false );
        }

        // Example: at highest champion level 9 with a RewardScale of one, the scale is 18/9 = 2
        // and the grant is 10000 XP; at level 1 it is 5000×10/9, about 5555 after IntValue. In
        // debug mode the base becomes 500000.
        int highestChampionLevel = Instance.GetHighestLevelOfChampion();
        FInt heroXpRequirement = (FInt)5000;
        if ( OffroadScenarioLogic.DEBUG_GIVE_EVERYTHING )
            heroXpRequirement *= 100;
        FInt heroXPScale = ( (FInt)9 + (FInt)highestChampionLevel ) / (FInt)9; //ranges from 2x to 1x, but flat in terms of total... the idea is that it is always enough for one level up at least, no matter the epoch

        Instance.GrantBonusExperienceToAllChampions( (heroXpRequirement * heroXPScale * RewardScale).IntValue );
        // Non-champion knowledge is a flat 500 regardless of RewardScale. With alternate progress
        // on, this also adds more champion experience through
        // GrantBonusKnowledgeToAllNonChampions.
        Instance.GrantBonusKnowledgeToAllNonChampions( 500 );
    }

    /// <summary>
    /// A race counts as unlocked when any human player owns any of its four hull sizes, or when
    /// give-everything mode is on.
    /// </summary>
    private static void GetUnlockStateOfNonHumanHulls( out bool areZenithHullsUnlocked,
                                                       out bool areNeinzulHullsUnlocked,
                                                       out bool areSpireHullsUnlocked )
    {
        areZenithHullsUnlocked = ( Instance.GetDoPlayersHaveTechAlready( TechType.UnlockHeroZenithFrigate ) ||
                                   Instance.GetDoPlayersHaveTechAlready( TechType.UnlockHeroZenithDestroyer ) ||
                                   Instance.GetDoPlayersHaveTechAlready( TechType.UnlockHeroZenithCruiser ) ||
                                   Instance.GetDoPlayersHaveTechAlready( TechType.UnlockHeroZenithBattleship ) ) || OffroadScenarioLogic.DEBUG_GIVE_EVERYTHING;
        areNeinzulHullsUnlocked = ( Instance.GetDoPlayersHaveTechAlready( TechType.UnlockHeroNeinzulFrigate ) ||
                                    Instance.GetDoPlayersHaveTechAlready( TechType.UnlockHeroNeinzulDestroyer ) ||
                                    Instance.GetDoPlayersHaveTechAlready( TechType.UnlockHeroNeinzulCruiser ) ||
                                    Instance.GetDoPlayersHaveTechAlready( TechType.UnlockHeroNeinzulBattleship ) ) || OffroadScenarioLogic.DEBUG_GIVE_EVERYTHING;
        areSpireHullsUnlocked = ( Instance.GetDoPlayersHaveTechAlready( TechType.UnlockHeroSpireFrigate ) ||
                                  Instance.GetDoPlayersHaveTechAlready( TechType.UnlockHeroSpireDestroyer ) ||
                                  Instance.GetDoPlayersHaveTechAlready( TechType.UnlockHeroSpireCruiser ) ||
                                  Instance.GetDoPlayersHaveTechAlready( TechType.UnlockHeroSpireBattleship ) ) || OffroadScenarioLogic.DEBUG_GIVE_EVERYTHING;
    }

    /// <summary>
    /// Creates the win journal entry and returns true once each of the five listed scenario types
    /// has at least one success; otherwise returns false and creates nothing.
    /// </summary>
    public bool GenerateAppropriateWinJournalEntryIfAny()
    {
        if ( Instance.GetNumberOfScenariosOfTypeCompletedSuccessfully( OffroadScenarioType.HumanMinersVsHumanMarauders ) > 0 &&
             Instance.GetNumberOfScenariosOfTypeCompletedSuccessfully( OffroadScenarioType.HumanRebelsRoamingEnclaveRescue ) > 0 &&
             Instance.GetNumberOfScenariosOfTypeCompletedSuccessfully( OffroadScenarioType.HumanRebelsAndNeinzulMournersVsZenithArchitectsAndDarkSpire ) > 0 &&
             Instance.GetNumberOfScenariosOfTypeCompletedSuccessfully( OffroadScenarioType.HumanMinersAndZenithRefugeesAndGraySpireVsHumanMaraudersAndNeinzulAstrids ) > 0 &&
             Instance.GetNumberOfScenariosOfTypeCompletedSuccessfully( OffroadScenarioType.BrawlRoyale ) > 0 )
        {
            JournalEntry.GenerateNewJournalEntry( JournalEntryType.AncientShadows_Win_ReterraformingOfEarth, -1 );
            return true;
        }
        return false;
    }
}
