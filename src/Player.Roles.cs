/*
 * Answers what a player's type and human role allow. This covers whether the player counts toward
 * several per-human totals, receives resources, knowledge or experience, may pick homeworlds, and
 * what the resource window shows. Most answers share one shape: AI players are handled first, then
 * a switch over HumanPlayerRole picks the result, and a role value outside the switch throws with
 * the method's name. Experience flows through GainExperience, which checks the role, adds points
 * and levels up against the cumulative table from GetNumberOfExperiencePointsRequiredForNextLevel.
 * On the AI side, GetBaseWaveStrength builds a strength budget, GetNormalWaveStrength and
 * GetReprisalWaveMinimumStrength scale it, and CheckForAlertsToAdd turns those figures into
 * countdown and threat-level alerts.
 */
using System;
using System.Collections.Generic;

public partial class Player {



    /// <summary>
    /// A Player-type human in a Normal or NormalAndFreeAgent role counts at any score, but an Open
    /// slot counts only once its Score is above 1, so an Open slot at Score 0 or 1 is left out. Any
    /// other Type in those roles also yields false. FreeAgent, HelperOnly and None never count, and
    /// the AI check runs before the switch, so AI players never reach the role logic.
    /// </summary>
    public bool GetShouldCountForNumberOfMiningGolemsPerSpawn() {
        if ( this.Type == PlayerType.AI )
            return false;
        switch ( this.HumanPlayerRole ) {
            case HumanPlayerRole.None: {
            return false;
        }
        case HumanPlayerRole.Normal:
        case HumanPlayerRole.NormalAndFreeAgent: {
            if ( this.Type == PlayerType.Player )
                return true;
            else if ( this.Type == PlayerType.Open && this.Score > 1 )
                return true;
            else
                return false;
        }
        case HumanPlayerRole.FreeAgent: {
            return false;
        }
        case HumanPlayerRole.HelperOnly: {
            return false;
        }
        default:
            throw new Exception( "Player.GetShouldCountForNumberOfMiningGolemsPerSpawn: unexpected current role: " + this.HumanPlayerRole );
        }
    }

    /// <summary>
    /// Repeats the exact type, role and Score rule of GetShouldCountForNumberOfMiningGolemsPerSpawn
    /// as separate code, so a change to one of them leaves the other as it was.
    /// </summary>
    public bool GetShouldCountForSizeOfCPA() {
        if ( this.Type == PlayerType.AI )
            return false;
        switch ( this.HumanPlayerRole ) {
            case HumanPlayerRole.None: {
            return false;
        }
        case HumanPlayerRole.Normal:
        case HumanPlayerRole.NormalAndFreeAgent: {
            if ( this.Type == PlayerType.Player )
                return true;
            else if ( this.Type == PlayerType.Open && this.Score > 1 )
                return true;
            else
                return false;
        }
        case HumanPlayerRole.FreeAgent: {
            return false;
        }
        case HumanPlayerRole.HelperOnly: {
            return false;
        }
        default:
            throw new Exception( "Player.GetShouldCountForSizeOfCPA: unexpected current role: " + this.HumanPlayerRole );
        }
    }

    /// <summary>
    /// Same duplicated rule again: only Normal or NormalAndFreeAgent humans that are Player type,
    /// or Open with Score above 1, count for special difficulty.
    /// </summary>
    public bool GetShouldCountAsNormalHumanPlayerForSpecialDifficulty() {
        if ( this.Type == PlayerType.AI )
            return false;
        switch ( this.HumanPlayerRole ) {
            case HumanPlayerRole.None: {
            return false;
        }
        case HumanPlayerRole.Normal:
        case HumanPlayerRole.NormalAndFreeAgent: {
            if ( this.Type == PlayerType.Player )
                return true;
            else if ( this.Type == PlayerType.Open && this.Score > 1 )
                return true;
            else
                return false;
        }
        case HumanPlayerRole.FreeAgent: {
            return false;
        }
        case HumanPlayerRole.HelperOnly: {
            return false;
        }
        default:
            throw new Exception( "Player.GetShouldCountAsNormalHumanPlayerForSpecialDifficulty: unexpected current role: " + this.HumanPlayerRole );
        }
    }

    /// <summary>
    /// Every listed role and every AI player yields zero, so the result is zero for any player
    /// whose role is known. Only a role value outside the switch reaches the throwing default.
    /// </summary>
    public FInt GetExtraSpecialDifficultyDueToRole() {
        if ( this.Type == PlayerType.AI )
            return Mat.Zero;
        switch ( this.HumanPlayerRole ) {
            case HumanPlayerRole.None: {
            return Mat.Zero;
        }
        case HumanPlayerRole.Normal: {
            return Mat.Zero;
        }
        case HumanPlayerRole.FreeAgent:
        case HumanPlayerRole.NormalAndFreeAgent: {
            return Mat.Zero;
        }
        case HumanPlayerRole.HelperOnly: {
            return Mat.Zero;
        }
        default:
            throw new Exception( "Player.GetExtraSpecialDifficultyDueToRole: unexpected current role: " + this.HumanPlayerRole );
        }
    }

    /// <summary>
    /// Unlike the counting checks above, Normal and NormalAndFreeAgent receive the initial
    /// allocation whatever their Type or Score. Pure FreeAgent and HelperOnly get nothing.
    /// </summary>
    public bool GetShouldGetInitialResourceAllocation() {
        if ( this.Type == PlayerType.AI )
            return false;
        switch ( this.HumanPlayerRole ) {
            case HumanPlayerRole.None: {
            return false;
        }
        case HumanPlayerRole.Normal:
        case HumanPlayerRole.NormalAndFreeAgent: {
            return true;
        }
        case HumanPlayerRole.FreeAgent: {
            return false;
        }
        case HumanPlayerRole.HelperOnly: {
            return false;
        }
        default:
            throw new Exception( "Player.GetShouldGetInitialResourceAllocation: unexpected current role: " + this.HumanPlayerRole );
        }
    }

    public bool GetShouldGetResourceOverflowAllocation() {
        if ( this.Type == PlayerType.AI )
            return false;
        switch ( this.HumanPlayerRole ) {
            case HumanPlayerRole.None: {
            return false;
        }
        case HumanPlayerRole.Normal:
        case HumanPlayerRole.NormalAndFreeAgent: {
            // Each branch inside this case returns true, so Type and Score do not change the
            // outcome: any human in a Normal or NormalAndFreeAgent role gets the overflow
            // allocation.
            if ( this.Type == PlayerType.Player )
                return true;
            else if ( this.Type == PlayerType.Open && this.Score > 1 )
                return true;
            else
                return true;
        }
        case HumanPlayerRole.FreeAgent: {
            return false;
        }
        case HumanPlayerRole.HelperOnly: {
            return false;
        }
        default:
            throw new Exception( "Player.GetShouldGetResourceOverflowAllocation: unexpected current role: " + this.HumanPlayerRole );
        }
    }

    /// <summary>
    /// Matches GetShouldReceiveKnowledge role for role: the metal and energy knowledge readout
    /// appears only for roles with a normal part.
    /// </summary>
    public bool GetShouldShowMetalEnergyKnowledgeOnResourceWindow() {
        if ( this.Type == PlayerType.AI )
            return false;
        switch ( this.HumanPlayerRole ) {
            case HumanPlayerRole.None: {
            return false;
        }
        case HumanPlayerRole.Normal:
        case HumanPlayerRole.NormalAndFreeAgent: {
            return true;
        }
        case HumanPlayerRole.FreeAgent: {
            return false;
        }
        case HumanPlayerRole.HelperOnly: {
            return false;
        }
        default:
            throw new Exception( "Player.GetShouldShowMetalEnergyKnowledgeOnResourceWindow: unexpected current role: " + this.HumanPlayerRole );
        }
    }

    /// <summary>
    /// An empty string means no alternate text, and AI players and the three playing roles get it.
    /// None returns a fixed, unlocalized error string instead of throwing, while a role outside the
    /// switch throws. Only HelperOnly gets localized text.
    /// </summary>
    public string GetResourceWindowAlternateRoleTextOrEmpty() {
        if ( this.Type == PlayerType.AI )
            return "";
        switch ( this.HumanPlayerRole ) {
            case HumanPlayerRole.None: {
            return "Error: No Role";
        }
        case HumanPlayerRole.Normal:
        case HumanPlayerRole.FreeAgent:
        case HumanPlayerRole.NormalAndFreeAgent: {
            return "";
        }
        case HumanPlayerRole.HelperOnly: {
            return Language.Current.GetValue("ResourceWindowAlternateRoleText_HelperOnly");
        }
        default:
            throw new Exception( "Player.GetResourceWindowAlternateRoleTextOrEmpty: unexpected current role: " + this.HumanPlayerRole );
        }
    }

    public bool GetIgnoresEnergyConstraints() {
        if ( this.Type == PlayerType.AI )
            return true; //AIs can freely burn as much as they want, in any context
        switch ( this.HumanPlayerRole ) {
            case HumanPlayerRole.None: {
            return false;
        }
        case HumanPlayerRole.Normal:
        // A NormalAndFreeAgent player is still bound by energy like a normal player. Only the pure
        // FreeAgent role is exempt.
        case HumanPlayerRole.NormalAndFreeAgent: {
            return false;
        }
        case HumanPlayerRole.FreeAgent: {
            return true; //free agents can use available energy instead of spending the bank like a normal player
        }
        case HumanPlayerRole.HelperOnly: {
            return false;
        }
        default:
            throw new Exception( "Player.GetIgnoresEnergyConstraints: unexpected current role: " + this.HumanPlayerRole );
        }
    }


    /// <summary>
    /// Only roles with a free-agent part earn experience. GainExperience checks this first, so
    /// Normal, HelperOnly, None and AI players never accumulate points or levels.
    /// </summary>
    public bool GetShouldReceiveExperiencePoints() {
        if ( this.Type == PlayerType.AI )
            return false;
        switch ( this.HumanPlayerRole ) {
            case HumanPlayerRole.None: {
            return false;
        }
        case HumanPlayerRole.Normal: {
            return false;
        }
        case HumanPlayerRole.FreeAgent:
        case HumanPlayerRole.NormalAndFreeAgent: {
            return true;
        }
        case HumanPlayerRole.HelperOnly: {
            return false;
        }
        default:
            throw new Exception( "Player.GetShouldReceiveExperiencePoints: unexpected current role: " + this.HumanPlayerRole );
        }
    }

    /// <summary>
    /// Knowledge goes to the roles with a normal part, the reverse of experience: a pure FreeAgent
    /// receives none.
    /// </summary>
    public bool GetShouldReceiveKnowledge() {
        if ( this.Type == PlayerType.AI )
            return false;
        switch ( this.HumanPlayerRole ) {
            case HumanPlayerRole.None: {
            return false;
        }
        case HumanPlayerRole.Normal:
        case HumanPlayerRole.NormalAndFreeAgent: {
            return true;
        }
        case HumanPlayerRole.FreeAgent: {
            return false;
        }
        case HumanPlayerRole.HelperOnly: {
            return false;
        }
        default:
            throw new Exception( "Player.GetShouldReceiveKnowledge: unexpected current role: " + this.HumanPlayerRole );
        }
    }

    /// <summary>
    /// -1 marks players with no level track. For the free-agent roles the value is the cumulative
    /// total needed to leave the current ExperienceLevel. At level 3 the default table gives
    /// 750+1500+2250 = 4500. At level 0 the loop does not run and the result is 0.
    /// </summary>
    public int GetNumberOfExperiencePointsRequiredForNextLevel() {
        if ( this.Type == PlayerType.AI )
            return -1;
        switch ( this.HumanPlayerRole ) {
            case HumanPlayerRole.None: {
            return -1;
        }
        case HumanPlayerRole.Normal: {
            return -1;
        }
        case HumanPlayerRole.FreeAgent:
        case HumanPlayerRole.NormalAndFreeAgent: {
            int required = 0;
            // The options array is indexed by the enum value cast to int. Any count above zero
            // switches to a flat 5000 per level, so level 3 needs 15000.
            if ( Game.Instance.Options.AIMinorFactions[ (int)AIMinorFaction.ChampionAltProgress ] > 0 ) {
                for ( int i = 0; i < this.ExperienceLevel; i++ ) {
                    required += 5000;
                }
            } else {
                for ( int i = 0; i < this.ExperienceLevel; i++ ) {
                    required += ( i + 1 ) * 750;
                }
            }
            return required;
        }
        case HumanPlayerRole.HelperOnly: {
            return -1;
        }
        default:
            throw new Exception( "Player.GetNumberOfExperiencePointsRequiredForNextLevel: unexpected current role: " + this.HumanPlayerRole );
        }
    }

    /// <summary>
    /// Uses the same tables one level lower, giving the threshold already passed. At level 3 that
    /// is 750+1500 = 2250, or 10000 on the flat table. At level 0 or 1 the loop does not run and
    /// the result is 0, so this value and the next-level value bound the current level's span.
    /// </summary>
    public int GetNumberOfExperiencePointsRequiredForPreviousLevel() {
        if ( this.Type == PlayerType.AI )
            return -1;
        switch ( this.HumanPlayerRole ) {
            case HumanPlayerRole.None: {
            return -1;
        }
        case HumanPlayerRole.Normal: {
            return -1;
        }
        case HumanPlayerRole.FreeAgent:
        case HumanPlayerRole.NormalAndFreeAgent: {
            int required = 0;
            if ( Game.Instance.Options.AIMinorFactions[ (int)AIMinorFaction.ChampionAltProgress ] > 0 ) {
                for ( int i = 0; i < this.ExperienceLevel - 1; i++ ) {
                    required += 5000;
                }
            } else {
                for ( int i = 0; i < this.ExperienceLevel - 1; i++ ) {
                    required += ( i + 1 ) * 750;
                }
            }
            return required;
        }
        case HumanPlayerRole.HelperOnly: {
            return -1;
        }
        default:
            throw new Exception( "Player.GetNumberOfExperiencePointsRequiredForPreviousLevel: unexpected current role: " + this.HumanPlayerRole );
        }
    }

    /// <summary>
    /// Only the free-agent roles have a shadow capacitor, capped at 1000. Every other role and AI
    /// players get 0.
    /// </summary>
    public int GetMaxStoredShadowCapacitor() {
        if ( this.Type == PlayerType.AI )
            return 0;
        switch ( this.HumanPlayerRole ) {
            case HumanPlayerRole.None: {
            return 0;
        }
        case HumanPlayerRole.Normal: {
            return 0;
        }
        case HumanPlayerRole.FreeAgent:
        case HumanPlayerRole.NormalAndFreeAgent: {
            return 1000;
        }
        case HumanPlayerRole.HelperOnly: {
            return 0;
        }
        default:
            throw new Exception( "Player.GetMaxStoredShadowCapacitor: unexpected current role: " + this.HumanPlayerRole );
        }
    }

    /// <summary>
    /// The free-agent roles recharge at 5, and everyone else at 0. These are the same roles that
    /// get a nonzero cap above.
    /// </summary>
    public int GetEffectiveShadowCapacitorRechargeRate() {
        if ( this.Type == PlayerType.AI )
            return 0;
        switch ( this.HumanPlayerRole ) {
            case HumanPlayerRole.None: {
            return 0;
        }
        case HumanPlayerRole.Normal: {
            return 0;
        }
        case HumanPlayerRole.FreeAgent:
        case HumanPlayerRole.NormalAndFreeAgent: {
            return 5;
        }
        case HumanPlayerRole.HelperOnly: {
            return 0;
        }
        default:
            throw new Exception( "Player.GetMaxStoredShadowCapacitor: unexpected current role: " + this.HumanPlayerRole );
        }
    }

    /// <summary>
    /// Subtracts first, then floors at zero: stored 30 minus 50 leaves 0, not -20. Nothing here
    /// compares the result with GetMaxStoredShadowCapacitor.
    /// </summary>
    public void DeductShadowCapacitor( int AmountToDeduct ) {
        this.StoredShadowCapacitor = this.StoredShadowCapacitor - AmountToDeduct;
        if ( this.StoredShadowCapacitor < 0 )
            this.StoredShadowCapacitor = 0;
    }

    /// <summary>
    /// A pure FreeAgent always sees free-agent resources. A NormalAndFreeAgent player sees them
    /// only outside galaxy view, and only while one of their own hero ships is selected on the
    /// planet this process is viewing. Any other role sees nothing.
    /// </summary>
    public bool GetShouldShowFreeAgentResources() {
        if ( this.Type == PlayerType.AI )
            return false;
        switch ( this.HumanPlayerRole ) {
            case HumanPlayerRole.None: {
            return false;
        }
        case HumanPlayerRole.Normal: {
            return false;
        }
        case HumanPlayerRole.NormalAndFreeAgent: {
            if ( Game.Instance.ShowGalaxyView )
                return false;
            for ( int i = 0; i < this.HumanHeroShips.Count; i++ ) {
                ForegroundObject Unit = this.HumanHeroShips[ i ];
                // Hero ships whose unit data names another player number are skipped, so only this
                // player's own selected ship on the viewed planet can turn the display on.
                if ( Unit.UnitData.PlayerNumber != this.Number )
                    continue;
                if ( !Unit.IsSelectedNonSim )
                    continue;
                if ( Unit.CurrentPlanet != Game.Instance.LocalCurrentPlanetNonSim )
                    continue;
                //otherwise
                return true;
            }
            return false;
        }
        case HumanPlayerRole.FreeAgent: {
            return true;
        }
        case HumanPlayerRole.HelperOnly: {
            return false;
        }
        default:
            throw new Exception( "Player.GetShouldShowFreeAgentResources: unexpected current role: " + this.HumanPlayerRole );
        }
    }

    /// <summary>
    /// Homeworld selection follows the normal part of the role: Normal and NormalAndFreeAgent may
    /// pick, and pure FreeAgent and HelperOnly may not.
    /// </summary>
    public bool GetMaySelectHomeworlds() {
        if ( this.Type == PlayerType.AI )
            return false;
        switch ( this.HumanPlayerRole ) {
            case HumanPlayerRole.None: {
            return false;
        }
        case HumanPlayerRole.Normal:
        case HumanPlayerRole.NormalAndFreeAgent: {
            return true;
        }
        case HumanPlayerRole.FreeAgent: {
            return false;
        }
        case HumanPlayerRole.HelperOnly: {
            return false;
        }
        default:
            throw new Exception( "Player.GetMaySelectHomeworlds: unexpected current role: " + this.HumanPlayerRole );
        }
    }

    /// <summary>
    /// Returns at once for roles that cannot earn experience. Because of that check, the -1
    /// sentinel from the level table is never compared here. The while loop lets one large grant
    /// raise several levels: at level 1 with 0 points, gaining 2300 passes 750 (level 2) and 2250
    /// (level 3), then stops below 4500.
    /// </summary>
    public void GainExperience( int XP ) {
        if ( !this.GetShouldReceiveExperiencePoints() )
            return;

        this.ExperiencePoints += XP;
        // The threshold is read again after every GainLevel, because raising ExperienceLevel
        // raises the cumulative requirement. The loop ends once points fall short of it.
        while ( this.ExperiencePoints >= this.GetNumberOfExperiencePointsRequiredForNextLevel() ) {
            this.GainLevel();
        }
    }
    /// <summary>
    /// Points are not reduced on level-up, since the thresholds are cumulative totals. The
    /// localized message is formatted with the player's name and the new level.
    /// </summary>
    private void GainLevel() {
        this.ExperienceLevel++;
        ZenmevelGUIManager.Instance.AddLocalMessage( string.Format( Language.Current.GetValue( "PlayerGainedLevel" ), this.Name, this.ExperienceLevel ) );
    }

    /// <summary>
    /// Grants one point per level beyond the first: level 4 yields 3, and level 0 or 1 yields 0.
    /// Points already spent are then subtracted, and the result is not clamped at zero.
    /// </summary>
    public int GetAvailableModuleUnlockPoints() {
        int totalUnlockPoints = 0;
        for ( int i = 1; i < this.ExperienceLevel; i++ ) {
            totalUnlockPoints++;
        }
        return totalUnlockPoints - this.SpentModuleUnlockPoints;
    }

    /// <summary>
    /// Returns the largest AIDifficulty among AI players. It stays zero when there are no AI
    /// players or none has a difficulty above zero.
    /// </summary>
    public static FInt GetHighestAIPlayerDifficulty() {
        FInt HighestDifficulty = Mat.Zero;
        for ( int i = 0; i < Game.Instance.players.Length; i++ ) {
            Player player = Game.Instance.players[ i ];
            if ( player.Type != PlayerType.AI )
                continue;
            if ( player.AIDifficulty > HighestDifficulty )
                HighestDifficulty = player.AIDifficulty; //not min, but max, because it relates to fleet size
        }

        return HighestDifficulty;
    }

    /// <summary>
    /// The label number is Number minus 7, so player number 8 shows as "AI 1", the same offset the
    /// alerts use. The difficulty is rounded to two decimals and formatted with "0.##", so 7.5
    /// prints as "7.5" and 7.0 as "7". Either part can be replaced by localized hidden-by-preset
    /// text.
    /// </summary>
    public string ComputeAIPlayerName( bool HideAIType, bool HideAIDiff ) {
        return "AI " + ( this.Number - 8 + 1 ) + " - " +
            ( HideAIType ? Language.Current.GetValue( "TypeHiddenByPreset" ) : this.AITypeData.Name )
            + ( HideAIDiff ? Language.Current.GetValue( "DifficultyHiddenByPreset" ) : " (" + Math.Round( this.AIDifficulty.ToDoubleNonSim(), 2 ).ToString( "0.##" ) + Language.Current.GetValue( "AIDifficulty" ) );
    }

    /// <summary>
    /// Trims each per-player unit list through Configuration.SafelyTrim, passing the aggressive
    /// flag along. A game setting can skip the whole pass during play.
    /// </summary>
    public void TrimHeapUsageDuringPlay( bool TrimAggressively ) {
        if ( Game.Instance.GameSettings.SuppressMidgameMemoryTrimming )
            return;
        
        // Control groups are an array of lists, so the array itself is checked for null before
        // each group in it is trimmed.
        if ( this.HumanControlGroups != null ) {
            for ( int i = 0; i < this.HumanControlGroups.Length; i++ ) {
                Configuration.SafelyTrim<ForegroundObject>( this.HumanControlGroups[ i ], TrimAggressively );
            }
        }
        Configuration.SafelyTrim<ForegroundObject>( this.StarshipsAttacked, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.StarshipsIdle, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.ColonyShips, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.CommandStations, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.CommandStationsHome, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.CommandStationCores, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.ScienceLabs, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.HumanBuildQueues, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.SelfBuilders, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.Repairers, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.Engineers, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.MobileBuilders, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.SpaceDocks, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.IntragalacticWarpGates, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.Scouts, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.ScoutsAndMissiles, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.DataCenters, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.AdvancedResearchStations, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.AdvancedFactories, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.AdvancedStarshipConstructors, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.CaptiveSettlements, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.BrokenGolems, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.Fabricators, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.ReserveCaches, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.DistributionNodes, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.AISuperTerminals, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.AICoProcessors, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.AstroTrains, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.AstroTrainStations, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.Champions, TrimAggressively );

        Configuration.SafelyTrim<ForegroundObject>( this.HumanReactors, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.HumanLowPower, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.HumanAllShips, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.HumanMetalProducers, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.HumanKnowledgeProducers, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.HumanEnergyProducers, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.HumanHackers, TrimAggressively );
        Configuration.SafelyTrim<ForegroundObject>( this.HumanHeroShips, TrimAggressively );
    }

    /// <summary>
    /// The first match wins. This player is locally controllable when it is the player the UI is
    /// showing, a teammate of that player whose galaxy settings allow team ship control, the player
    /// this process is logged in as, or an Open slot. The UI-shown and logged-in numbers come from
    /// two different call types and can differ.
    /// </summary>
    public bool GetEffectiveAllowsLocalControl() {
        int LocalPlayer = Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor );
        if ( this.Number == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
            return true;
        else if ( AreSameTeam( LocalPlayer, this.Number ) && this.GalaxySettings.AllowTeamControlOfShips )
            return true;
        else if ( this.Number == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessLoggedInAs ) )
            return true;
        else if ( this.Type == PlayerType.Open || this.Type == PlayerType.Open )
            return true;
        else
            return false;
    }


    /// <summary>
    /// The AI type's override station is used only when it is set and the planet has no adjacent
    /// human homeworld. Otherwise the planet's subcommander type data chooses, using the caller's
    /// random generator, so the result can vary per call.
    /// </summary>
    public ForegroundObjectType AIPlayersOnly_GetNormalOrbitalCommandStationType( Planet Planet, MersenneTwister RandomToUse ) {
        if ( this.AITypeData.OverridingNonHomeCommandStationType != ForegroundObjectType.None && !Planet.GetHasAdjacentHumanHomeworld() )
            return this.AITypeData.OverridingNonHomeCommandStationType;

        // The subcommander lookup table is indexed by the planet's subcommander enum cast to int.
        AISubcommanderTypeData SubData = AISubcommanderTypeData.Lookup[ (int)Planet.SubcommanderType];
        return SubData.GetCommandStationType( Planet, RandomToUse );
    }

    /// <summary>
    /// Home command stations always come straight from the AI type data, with no planet or random
    /// input.
    /// </summary>
    public ForegroundObjectType AIPlayersOnly_GetHomeCommandStationType() {
        return this.AITypeData.HomeCommandStationType;
    }

    /// <summary>
    /// Adds alerts only for AI players, so a human player adds nothing to the list. The exo-wave
    /// countdown and the reprisal threat level are independent checks, so one AI player can add
    /// zero, one or two alerts.
    /// </summary>
    public void CheckForAlertsToAdd( List<IncomingWaveInfo> AlertList ) {
        if ( this.Type == PlayerType.AI ) {
            // The countdown applies only to AI types with a positive exo multiplier, and is
            // skipped whenever the TheBugs modifier is on.
            if ( this.AITypeData.UsesExoAttacksInsteadOfWavesWithThisMultiplier > Mat.Zero && !Game.Instance.Options.AIMods[ (int)AIModifier.TheBugs ] ) {
                FInt strength = this.GetNormalWaveStrength( null );
                // Seconds left are the remaining strength divided by the gain per second,
                // truncated. For example, strength 1000 with 400 already accumulated at 2 per
                // second gives 300 seconds.
                FInt strengthGoal = strength - this.AccumulatedStrengthForNextWave;
                FInt strengthGain = this.GetNormalWaveStrengthGainedPerSecond();
                int secondsUntilWave;
                // Zero or negative gain yields 0 seconds, which fails the greater-than-zero test
                // below, so no alert is added.
                if ( strengthGain <= Mat.Zero )
                    secondsUntilWave = 0;
                else
                    secondsUntilWave = ( strengthGoal / strengthGain ).IntValue;
                // The warning window shrinks as difficulty rises: difficulty 7 gives 90 + 90 = 180
                // seconds, and difficulty 10 gives 90.
                int thresholdToWarn = 90 + ( ( 10 - this.AIDifficulty ) * 30 ).IntValue; //30 seconds later per step
                if ( secondsUntilWave > 0 && secondsUntilWave < thresholdToWarn )
                    AlertList.Add( new IncomingWaveInfo( string.Format( Language.Current.GetValue( "LaunchingExoGalacticWaveIn" ), this.Number - 7, Configuration.ToMinutesString( secondsUntilWave ) ), AlertsWindow.WARP_ME, Game.Instance.LocalCurrentPlanetNonSim ) );
            }
            // Threat levels count how many doublings of the minimum strength the available
            // strength still exceeds. With 1000 available and a minimum of 200, it passes 200, 400
            // and 800, then stops at 1600, giving 3 levels. Equal strength does not count as
            // exceeding.
            if ( this.AISalvage > 0 ) {
                FInt availableStrength = this.GetAvailableStrengthForSalvageReprisal( null );
                FInt threshold = this.GetReprisalWaveMinimumStrength( null );
                int levels = 0;
                while ( availableStrength > threshold ) {
                    levels++;
                    threshold *= 2;
                }
                if ( levels > 0 )
                    AlertList.Add( new IncomingWaveInfo( string.Format( Language.Current.GetValue( "ReprisalThreatLevel" ), this.Number - 7, levels ), AlertsWindow.WARP_ME, null, () => {
                        ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "ReprisalThreatLevelTooltip" ), TooltipLinePriorityType.Normal );
                    }
                  ) );
            }
        }
    }

    /// <summary>
    /// Scans planets in list order, skipping obstacles, and returns the first experience-gaining
    /// unit owned by this player. If there are several, the planet and unit order decide which one
    /// is returned. The result is null when none exists.
    /// </summary>
    public ForegroundObject GetChampionUnit() {
        for ( int p = 0; p < Game.Instance.planets.Count; p++ ) {
            Planet LoopPlanet = Game.Instance.planets[ p ];
            if ( LoopPlanet.IsObstacle )
                continue;
            for ( int u = 0; u < LoopPlanet.FgExperienceGainingUnits.Count; u++ ) {
                ForegroundObject FO = LoopPlanet.FgExperienceGainingUnits[ u ];
                if ( FO.UnitData.PlayerNumber != this.Number )
                    continue;
                //otherwise, found future champion!
                return FO;
            }
        }

        return null;
    }

    /// <summary>
    /// A ship type must be in the unlocked set and absent from the corrupted set, so corruption
    /// overrides an unlock.
    /// </summary>
    public bool GetCanUseBonusType( ShipType shipType ) {
        if ( !this.UnlockedBonusShipTypes.Contains( shipType ) )
            return false;
        if ( this.CorruptedBonusShipTypes.Contains( shipType ) )
            return false;
        return true;
    }


    /// <summary>
    /// LogTarget may be null here
    /// </summary>
    public FInt GetReprisalWaveMinimumStrength( ZenmevelCharacterBuffer LogTarget ) {
        // The minimum is the base wave strength times the fixed factor FInt.FromParts(1, 500),
        // times the AI type's salvage multiplier. CheckForAlertsToAdd starts its doubling from
        // this value.
        return this.GetBaseWaveStrength( LogTarget ) * FInt.FromParts( 1, 500 ) * this.AITypeData.SalvageMultiplier;
    }

    /// <summary>
    /// LogTarget may be null here
    /// </summary>
    public FInt GetNormalWaveStrength( ZenmevelCharacterBuffer LogTarget ) {
        // The steps run in a fixed order: base strength, then the entry-point multiplier
        // (difficulty 7 and up only), then the waiting multiplier, and finally the floor. When
        // LogTarget is given, every step appends a line, so the log mirrors the arithmetic in
        // order.
        FInt normalWaveStrength = this.GetBaseWaveStrength( LogTarget );

        if ( this.AIDifficulty >= 7 ) {
            FInt entryPointMultiplier;
            // Counts 0 and 2 use the same no-boost multiplier, and 1 is the only count that raises
            // the wave. A count of 3 or more, and any value not listed, falls to the default
            // multiplier.
            switch ( this.NumberOfEntryPointsDetectedAfterAnnouncingLastWave ) {
                case 0: {
                    entryPointMultiplier = FInt.FromParts( 1, 0 ); //no boost at all, because AI found the most likely window of vulnerability
                    break;
                }
                case 1: {
                    entryPointMultiplier = FInt.FromParts( 2, 0 );
                    break;
                }
                case 2: {
                    entryPointMultiplier = FInt.FromParts( 1, 0 );
                    break;
                }
                case 3:
                default: {
                    entryPointMultiplier = FInt.FromParts( 0, 800 );
                    break;
                }
            }

            if ( LogTarget != null ) {
                LogTarget.Add( Environment.NewLine ).Add( "Because Diff >= 7 and entry_points = " ).Add( this.NumberOfEntryPointsDetectedAfterAnnouncingLastWave ).Add( ", entryPointMultiplier = " ).Add( entryPointMultiplier.ReadableString );
            }

            // The chosen multiplier is phased in linearly over the first 7200 game seconds and
            // applies in full after that.
            int secondsAfterWhichForceful = 7200; //2 hours
            if ( Game.Instance.GameSecond > secondsAfterWhichForceful ) {
                if ( LogTarget != null ) {
                    LogTarget.Add( Environment.NewLine ).Add( "Because game time > 2 hours, using full entryPointMultiplier" );
                }
            } else if ( Game.Instance.GameSecond <= 0 ) {
                entryPointMultiplier = Mat.One; //just in case
                if ( LogTarget != null ) {
                    LogTarget.Add( Environment.NewLine ).Add( "Because game time == zero, setting entryPointMultiplier to one" );
                }
            } else {
                // The result is a weighted blend of one and the chosen multiplier M. At 1800
                // seconds, partPast is 0.25, so the multiplier becomes 0.75 + 0.25 × M.
                FInt partPast = (FInt)Game.Instance.GameSecond / (FInt)secondsAfterWhichForceful;
                FInt partUpcoming = Mat.One - partPast; //this will be 50% at 1 hour, etc;
                entryPointMultiplier = Mat.One * partUpcoming + entryPointMultiplier * partPast;
                if ( LogTarget != null ) {
                    LogTarget.Add( Environment.NewLine ).Add( "Because game time < 2 hours (" ).Add( Game.Instance.GameSecond ).Add( " seconds), using interpolation between non-modified and entry-point-modified range" ).Add( ", entryPointMultiplier = " ).Add( entryPointMultiplier.ReadableString );
                }
            }
            normalWaveStrength *= entryPointMultiplier;
            if ( LogTarget != null ) {
                LogTarget.Add( Environment.NewLine ).Add( "normalWaveStrength *= entryPointMultiplier = " ).Add( normalWaveStrength.ReadableString );
            }
        }

        // The waiting-based multiplier applies at every difficulty, after any entry-point scaling.
        normalWaveStrength *= this.WaitingBasedMultiplierForNextNormalWave;
        if ( LogTarget != null ) {
            LogTarget.Add( Environment.NewLine ).Add( "normalWaveStrength *= this.WaitingBasedMultiplierForNextNormalWave = " ).Add( normalWaveStrength.ReadableString );
        }

        int minimumStrength = 200;
        if ( LogTarget != null ) {
            LogTarget.Add( Environment.NewLine ).Add( "minimumStrength = " ).Add( minimumStrength );
        }
        // For quadratic AI types, the floor doubles with each wave already sent: after 3 waves it
        // is 200 × 8 = 1600. The doubling stops counting at 500000, which it first exceeds on the
        // 19th wave, since 2^19 = 524288.
        if ( this.AITypeData.DoesQuadraticWaves && this.TotalNormalWavesSentThusFar > 0 ) {
            int quadraticMultiplier = 1;
            for ( int i = 0; i < this.TotalNormalWavesSentThusFar; i++ )
                quadraticMultiplier = quadraticMultiplier * 2;
            if ( quadraticMultiplier > 500000 )
                quadraticMultiplier = 500000;
            minimumStrength *= quadraticMultiplier;
            if ( LogTarget != null ) {
                LogTarget.Add( Environment.NewLine ).Add( "since AI is quadratic and TotalNormalWavesSentThusFar = " ).Add( this.TotalNormalWavesSentThusFar ).Add( ", quadraticMultiplier = Min(500000,2^TotalNormalWavesSentThusFar) = " ).Add( quadraticMultiplier ).Add( Environment.NewLine ).Add( "minimumStrength *= quadraticMultiplier = " ).Add( minimumStrength );
            }
        }

        // The floor is applied last, so it wins over any earlier multiplier that shrank the wave
        // below the minimum.
        if ( normalWaveStrength < minimumStrength ) {
            normalWaveStrength = (FInt)minimumStrength;
            if ( LogTarget != null ) {
                LogTarget.Add( Environment.NewLine ).Add( "normalWaveStrength = Max(minimumStrength,normalWaveStrength) = " ).Add( normalWaveStrength.ReadableString );
            }
        }

        return normalWaveStrength;
    }
    /// <summary>
    /// LogTarget may be null here
    /// </summary>
    public FInt GetBaseWaveStrength( ZenmevelCharacterBuffer LogTarget = null ) {
        // The budget is one base fighter's strength multiplied in turn by AITechLevel, the human
        // count plus extra homeworlds, AIProgressionLevelEffective, the handicap and a difficulty
        // factor. It is then floored and scaled by the AI type and difficulty-specific
        // multipliers. LogTarget defaults to null, which suppresses all logging.
        FInt baseValue = DatabaseContent.ImmutableUnitTypes[ (int)ShipType.FighterWingShip ].BaseStrength;
        FInt FleetShipBudget = baseValue;
        if ( LogTarget != null ) {
            LogTarget.Add( Environment.NewLine ).Add( "FleetShipBudget = (base value, equivalent to a single mkI fighter on high caps) = " ).Add( FleetShipBudget.ReadableString );
        }
        FleetShipBudget *= this.AITechLevel;
        if ( LogTarget != null ) {
            LogTarget.Add( Environment.NewLine ).Add( "FleetShipBudget *= this.AITechLevel = " ).Add( FleetShipBudget.ReadableString );
        }
        FleetShipBudget *= Game.Instance.Options.TotalHumanPlayerPlusExtraHomeworldsCount;
        if ( LogTarget != null ) {
            LogTarget.Add( Environment.NewLine ).Add( "FleetShipBudget *= (FInt)Game.Instance.Options.TotalHumanPlayerPlusExtraHomeworldsCount = " ).Add( FleetShipBudget.ReadableString );
        }
        FleetShipBudget *= this.AIProgressionLevelEffective;
        if ( LogTarget != null ) {
            LogTarget.Add( Environment.NewLine ).Add( "FleetShipBudget *= this.AIProgressionLevelEffective = " ).Add( FleetShipBudget.ReadableString );
        }
        FleetShipBudget *= this.GetHandicapMultiplier( false );
        if ( LogTarget != null ) {
            LogTarget.Add( Environment.NewLine ).Add( "FleetShipBudget *= player.GetHandicapMultiplier() = " ).Add( FleetShipBudget.ReadableString );
        }


        // The difficulty factor rises steeply with difficulty: 7 gives 7/6 ≈ 1.17, and 10 gives
        // 10/3 ≈ 3.33.
        FInt DifficultyMultiplier = this.AIDifficulty / ( 13 - this.AIDifficulty );
        if ( LogTarget != null ) {
            LogTarget.Add( Environment.NewLine ).Add( "preMinStep_DifficultyMultiplier = player.AIDifficulty / ( 13 - player.AIDifficulty ) = " ).Add( DifficultyMultiplier.ReadableString );
        }
        FleetShipBudget *= DifficultyMultiplier;
        if ( LogTarget != null ) {
            LogTarget.Add( Environment.NewLine ).Add( "FleetShipBudget *= preMinStep_DifficultyMultiplier = " ).Add( FleetShipBudget.ReadableString );
        }

        // The floor of 34 times the handicap is applied before the wave-size and
        // difficulty-specific multipliers, so those later factors still move the final result
        // above or below it.
        FInt minimumStrength = 34 * this.GetHandicapMultiplier( false );
        if ( FleetShipBudget < minimumStrength ) {
            FleetShipBudget = minimumStrength;
            if ( LogTarget != null ) {
                LogTarget.Add( Environment.NewLine ).Add( "FleetShipBudget less than minimum strength (which is 34 * player.GetHandicapMultiplier()), so set to " ).Add( FleetShipBudget.ReadableString );
            }
        }

        FleetShipBudget *= this.AITypeData.WaveSizeMultiplier;
        if ( LogTarget != null ) {
            LogTarget.Add( Environment.NewLine ).Add( "FleetShipBudget *= player.AITypeData.WaveSizeMultiplier = " ).Add( FleetShipBudget.ReadableString );
        }

        // This second difficulty multiplier comes after the floor, unlike the ratio above, so it
        // scales even a budget that was raised to the minimum.
        FInt postDifficultyMultiplier = this.GetDifficultySpecificWaveSizeMultiplier();
        if ( LogTarget != null ) {
            LogTarget.Add( Environment.NewLine ).Add( "postMinStep_DifficultyMultiplier = player.GetDifficultySpecificWaveSizeMultiplier() = " ).Add( postDifficultyMultiplier.ReadableString );
        }
        FleetShipBudget *= postDifficultyMultiplier;
        if ( LogTarget != null ) {
            LogTarget.Add( Environment.NewLine ).Add( "FleetShipBudget *= postMinStep_DifficultyMultiplier = " ).Add( FleetShipBudget.ReadableString );
        }

        return FleetShipBudget;
    }
}
