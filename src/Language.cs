/*
 * Loads localized text tables and answers lookups by key. Initialize must run before any lookup.
 * It builds one Language per table for the given language code and then fills every public static
 * string field from the Main table by matching field names to keys. Each table's entries are read
 * once from its file and only read afterwards. The static set of logged misses is shared by all
 * tables and is guarded by a lock.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;

/// <summary>
/// A table of localized text, read from Language/(code)/(table).txt in the data folder, one
/// "key=value" a line. A key with no entry shows the key itself and is logged once to
/// LocalizationMissingErrors.txt.
/// </summary>
public class Language
{
    /// <summary>
    /// Each table is built by Initialize from one file of the chosen language and stays null until
    /// then.
    /// </summary>
    public static Language Current, CurrentShips, CurrentTutorialSteps, CurrentJournalStrings, CurrentMinorFactions,
        CurrentMinimapDisplay, CurrentGalaxyDisplayFilter, CurrentGalaxyDisplay, CurrentAITypes, CurrentAIPlots,
        CurrentActionStatus, CurrentMapStyles;

    // Texts read directly by the code; each holds the entry of Current whose key is its name.
    public static string
        AI1, AI2, AIProgress, Abbrev_metal, AlternateGalaxyLayout, AlternateGalaxyLayout_Your,
        ArmorBoosted, ArmorInhibited, AttackBoosted, AttackMove, BAll, BMinimapEnemy, BMinimapMilitary,
        BMinimapNormal, BMinimapResWorm, BP, BPriority0, BPriority1, BPriority2, BPriority3, BPriority4,
        BPriority5, BPriority6, BPriority7, BPriority8, BPriority9, Beta, BuildQBuild, BuildQEmpty,
        BuildQLoop, BuildTime, BuildTimeRemain, ButtonCountsZero, CannotPlace, CapturableShip,
        CloakedEnemyShip, CloakingBoosted, Command_Station, ConnectionLost, CtrlClickBuild1,
        CtrlClickBuild2, CurrentArmor, DFind, DFlareGalMap, DFlarePlanet, DGalMap, DMinimapMinus,
        DMinimapModes, DMinimapPlus, DNotes, DPriority0, DPriority1, DPriority2, DPriority3, DPriority4,
        DPriority5, DPriority6, DPriority7, DPriority8, DPriority9, DTotals1, DTotals10, DTotals10a,
        DTotals11, DTotals2, DTotals3, DTotals4, DTotals5, DTotals6, DTotals7, DTotals7p, DTotals8,
        DTotals8a, DTotals8aa, DTotals9, DTotalsMF, DTotalsPlots1, DTotalsPlots2, Damage, DamageToDo,
        DockBuildQ, DockClear, DockIsNotPaused, DockIsPaused, EmptyQ, Energy, EngAMove, EngAccelingQ,
        EngFRD, EngIdle, EngMoving, EngRepairing, Engine, Exhausted, ExternalInvincibilityProvided, FPS,
        FindInstructions, FoundUpdates, Fow_Extra, Fow_Full, Fow_None, Fow_PO, FreeRoaming,
        GameButton_OpenStatsWindow, GameButton_OpenStatsWindow_Tooltip, GiveButton, GiveShipsA,
        GiveShipsB, GroupSpeed, GuardPostsKeepingThisAlive, Header_AIProgressExp,
        Header_AttackedPlanetsExp, Header_EnemyAttackingExp, Header_EnemyThreateningExp,
        Header_EnemyTotalShipsForStrength, Header_EnemyWavesExp, Header_EnergyExp, Header_KnowledgeExp,
        Header_MetalExp, Header_attack, Header_find, Header_findType, Header_galaxy, Header_notes,
        Header_threat, Header_wave, Health, Hops, HoverDamage, HoverMetal, HoverPauseAll,
        HoverPlanetPriority1, HoverPlanetPriority2, HoverWormhole, Input_ScrapUnits, InsufEnergy,
        InsufEnergy_Hover, InsufficientHealthToReplicate, IsLooping, IsLowPower, IsNotLooping,
        IsNotLowPower, IsSelfBuilding, LabExhausted, Locked, Lost, LowEnergy, LowEnergy_Hover, LowPower,
        LowPowerEnergy, M, MFind, MFindMilitary, MMapFilters, MMapModes, MMinimapModes, Metal,
        ModularShipTemplate, NA, NeededEnergyReenable, NegativeEnergy, NegativeEnergy_Hover, No,
        NoSelectedShips, NoSupply, NoSupplyAI, NoneSelected, NotEnoughEnergyButtons,
        NotEnoughKnowledgeButtons, Official, Paralysis, ParentShipListLowPower,
        ParentShipListNonLowPower, Paused, PausedShips, Pausing, PerSecond, Place_BuiltOnNoColl,
        Place_Center, Place_Coll, Place_ExoNoColl, Place_Harvester, Place_HarvesterBlocked,
        Place_HarvesterMany, Place_HarvesterOther, Place_OnePerPlanet, Place_ResourceClose,
        Place_Resources, Place_Supply, Place_Worm, PoorEfficiency, PreferredTarget, QFrontBack, QIncDec,
        Reactors, ResetButton, Score_Dead, Score_Desync, Score_Disabled, Score_LastTurn, Score_NotConn,
        Score_Trial, Score_Wait, ScoutDest, Selection_Allied, Selection_Enemy, Selection_My, ShipColony,
        ShipCommand, ShipEngineer, ShipMobileBuilder, ShipPlacement, ShipScience, ShipScouts,
        ShipSpaceDock, ShipTransported, Ship_EnerEffDown, Ship_ResEffDown, ShipsInService1,
        ShipsInService2, ShotAcid, ShotAntimatterBomb, ShotArtillery, ShotBeamWeapon, ShotBlades,
        ShotDarkMatter, ShotEnergyBomb, ShotEnergyBurst, ShotEnergyWave, ShotFlameWave, ShotFlare,
        ShotFusionCutter, ShotImplosionFourPercent, ShotImplosionHalfOfAPercent,
        ShotImplosionOnePercent, ShotImplosionQuarterOfAPercent, ShotImplosionTwoPercent,
        ShotImpulseReactive, ShotIonBeam, ShotLaser, ShotMajElec, ShotMassDriver, ShotMinElec,
        ShotMissile, ShotRailgun, ShotRam, ShotShell, ShowingMinimap, SpeedDown, SpeedUp, Start_Steam,
        Start_client, Start_host, Start_server, Start_trial, Start_trial_expansion, Start_version,
        StatPlayer, StrengthPrefix, TransportUnload1, TransportUnload2, Transporting, Trial,
        TrialExpired, TutorialEnd, UnloadButton, WaitingDesync, WaitingNoDesync, Warn_AutospawnAlert,
        Warn_Blackhole, Warn_CmdAttack, Warn_CmdLost, Warn_Deepstrike, Warn_Devourer, Warn_EnemyShips,
        Warn_EnemyWarpGatesEnd, Warn_EnemyWarpGatesReinforcement, Warn_EnemyWarpGatesWave, Warn_Home,
        Warn_Insta, Warn_Marauders, Warn_Massive1, Warn_Massive2, Warn_Mines, Warn_MiningGolem1,
        Warn_MiningGolem2, Warn_RebelColony1, Warn_RebelColony2, Warn_RebelColonyHealth2,
        Warn_ReinforceBonus, Warn_Swallow1, Warn_Swallow2, Warn_Traders, Win, WindowHeader_Selection,
        Yes, son;

    /// <summary>
    /// Forms part of the key under which this table's misses are logged.
    /// </summary>
    private readonly string tableName;
    /// <summary>
    /// Filled once by the constructor and only read afterwards.
    /// </summary>
    private readonly Dictionary<string, string> entries = new Dictionary<string, string>();
    /// <summary>
    /// Shared by every table and reached from more than one thread, so GetValue locks it. Its keys
    /// take the form table:key.
    /// </summary>
    private static readonly HashSet<string> loggedMissingKeys = new HashSet<string>();

    private Language( string LanguageCode, string TableName ) {
        this.tableName = TableName;
        // For example, language code en and table Main give Language/en/Main.txt under
        // Configuration.CurrentDirectory.
        string path = Configuration.CurrentDirectory + "Language/" + LanguageCode + "/" + TableName + ".txt";
        // A missing file leaves the table empty, so every GetValue on it returns the key and logs
        // a miss.
        if ( !File.Exists( path ) ) return;
        foreach ( string line in File.ReadAllLines( path ) ) {
            // Only the first '=' splits, so A=b=c gives key A and value b=c. Lines with no '=', or
            // starting with '=', are skipped, and a repeated key keeps its last value.
            int split = line.IndexOf( '=' );
            if ( split > 0 ) entries[line.Substring( 0, split )] = line.Substring( split + 1 );
        }
    }

    /// <summary>
    /// Calling this again replaces every table and refills every string field, but
    /// loggedMissingKeys is not cleared.
    /// </summary>
    public static void Initialize( string LanguageCode ) {
        Current = new Language( LanguageCode, "Main" );
        CurrentShips = new Language( LanguageCode, "Ships" );
        CurrentTutorialSteps = new Language( LanguageCode, "TutorialSteps" );
        CurrentJournalStrings = new Language( LanguageCode, "JournalStrings" );
        CurrentMinorFactions = new Language( LanguageCode, "MinorFactions" );
        CurrentMinimapDisplay = new Language( LanguageCode, "MinimapDisplay" );
        CurrentGalaxyDisplayFilter = new Language( LanguageCode, "GalaxyDisplayFilter" );
        CurrentGalaxyDisplay = new Language( LanguageCode, "GalaxyDisplay" );
        CurrentAITypes = new Language( LanguageCode, "AITypes" );
        CurrentAIPlots = new Language( LanguageCode, "AIPlots" );
        CurrentActionStatus = new Language( LanguageCode, "ActionStatus" );
        CurrentMapStyles = new Language( LanguageCode, "MapStyles" );
        // Filled before Game clears LocalizationMissingErrors.txt, so these are not logged there.
        string value;
        // Only public static string fields take part. The Language table fields above fail the
        // type test and are skipped.
        foreach ( FieldInfo field in typeof( Language ).GetFields( BindingFlags.Public | BindingFlags.Static ) )
            if ( field.FieldType == typeof( string ) )
                field.SetValue( null, Current.entries.TryGetValue( field.Name, out value ) ? value : field.Name );
    }

    /// <summary>
    /// True only for keys present in the file. Fallback values never count.
    /// </summary>
    public bool Contains( string Key ) {
        return entries.ContainsKey( Key );
    }

    /// <summary>
    /// The entry, or "" when there is none (not logged).
    /// </summary>
    public string GetValueIfExists( string Key ) {
        string value;
        return entries.TryGetValue( Key, out value ) ? value : "";
    }

    /// <summary>
    /// The found path takes no lock. Only a miss locks the shared set.
    /// </summary>
    public string GetValue( string Key ) {
        string value;
        if ( entries.TryGetValue( Key, out value ) ) return value;
        // The AI thread looks up text too.
        lock ( loggedMissingKeys ) {
            // HashSet.Add returns false for a pair already logged, so the file write happens only
            // the first time.
            if ( loggedMissingKeys.Add( tableName + ":" + Key ) )
                Configuration.WriteToErrorFile( "LocalizationMissingErrors.txt", "Missing in " + tableName, Key );
        }
        return Key;
    }
}
