/*
 * Serializes a planet to and from a single pipe-delimited state string, and picks which bonus ship
 * types and AI reinforcement ship types belong to the planet, along with two small helpers that
 * collect and draw colored ship-name labels. CreateStateString writes a fixed layout for the first
 * 31 fields, then a variable-length tail of counted lists and plain values. ReadStateString walks
 * the same layout, using the version stored in field 29 to decide which tail blocks exist, and
 * calls InitializeDependentVariables last. The reinforcement pickers draw from the shared
 * GameRandomSim, so the number and order of draws affects every later simulation roll.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Steamworks;

public partial class Planet {
    /// <summary>
    /// Draws the names collected by Helper_GalaxyFilterCheckForAddString, which keeps fabStrings
    /// and buffer in step. The whole space-joined buffer is drawn first in black. Each name is then
    /// drawn on top of it from the same start point, moving right by that name's measured width
    /// plus the width of one "_". An empty buffer draws nothing.
    /// </summary>
    private static void Helper_GalaxyFilterRenderStrings( UnityRenderer R, ZenmevelPoint centerPoint, List<string> fabStrings, ZenmevelCharacterBuffer buffer ) {
        if ( buffer.GetLength() <= 0 )
            return;

        string fabCore = buffer.ToString();
        FontType headerWidthFontType = FontType.SmallInfo;
        // The width of a single "_" in this font serves as the gap between names in the colored
        // pass.
        ZenmevelSize headerWidthWithinItemKeyword = ZenmevelGUIManager.Instance.MeasureTextViaRenderer( "_", headerWidthFontType );
        ZenmevelSize headerFullSize = ZenmevelGUIManager.Instance.MeasureTextViaRenderer( fabCore, headerWidthFontType );
        // Widens the black backdrop by one "_" width per gap between names. Three names add two
        // gaps.
        headerFullSize.Width += ( fabStrings.Count - 1 ) * headerWidthWithinItemKeyword.Width;
        int spaceWidth = headerWidthWithinItemKeyword.Width;

        // The labels sit 3 units left of and 16 units above the given center point.
        int startX = centerPoint.X - 3;
        int baseY = centerPoint.Y - 16;

        R.DrawDelayedGUIText( fabCore, startX, baseY, headerFullSize.Width, headerFullSize.Height, ColorMath.Black, headerWidthFontType, DrawIn.ScreenUnits, 6 );

        int index = 0;
        for ( int i = 0; i < fabStrings.Count; i++ ) {
            string fabString = fabStrings[i];

            // Each name takes the next distinct color, and the index wraps to 0 at the end of the
            // table. With five colors, the sixth name reuses the first color.
            Color distinctColor = ColorMath.DistinctListColors[index];

            index++;
            if ( index >= ColorMath.DistinctListColors.Length )
                index = 0;

            R.DrawDelayedGUITextAutosized( fabString, startX, baseY, 1000, AnchorLocation.DownLeft, distinctColor, headerWidthFontType, DrawIn.ScreenUnits, -1, true );

            // Advances by the measured width of this name, not by a character count, so the
            // colored names line up with the spacing used for the backdrop.
            startX += ZenmevelGUIManager.Instance.MeasureTextViaRenderer( fabString, headerWidthFontType ).Width + spaceWidth;
        }
    }
    /// <summary>
    /// Adds one unit type's short display name to both fabStrings and buffer. The list is used to
    /// reject duplicates and the buffer is the space-joined text. None, a null database entry, a
    /// name that shortens to nothing, or a name already present leaves both unchanged.
    /// </summary>
    private static void Helper_GalaxyFilterCheckForAddString( List<string> fabStrings, ZenmevelCharacterBuffer buffer, ForegroundObjectType fabType ) {
        if ( fabType == ForegroundObjectType.None )
            return;

        ForegroundUnitTypeImmutable type = DatabaseContent.ImmutableUnitTypes[(int)fabType];
        if ( type == null )
            return;

        string name = type.TypeName;
        // Trims the "Core " prefix and the " Mark V" suffix. For example, "Core X Mark V" becomes
        // "X", so variants of one type collapse into a single entry and the duplicate check
        // catches them.
        if ( name.StartsWith( "Core " ) )
            name = name.Substring( "Core ".Length, name.Length - "Core ".Length );

        if ( name.EndsWith( " Mark V" ) )
            name = name.Substring( 0, name.Length - " Mark V".Length );

        if ( name.Length <= 0 )
            return;

        if ( fabStrings.Contains( name ) )
            return;

        fabStrings.Add( name );

        // A space goes in only between names, so the buffer never starts with a separator.
        if ( buffer.GetLength() > 0 )
            buffer.Add( " " );

        buffer.Add( name );
    }
    /// <summary>
    /// Builds a comma-separated list of the ship names in AIBonusTypesTiedToThisPlanet. The result
    /// is an empty string when FgDesignBackupServers is empty, even if types are tied here, and
    /// also when the tied list itself is empty.
    /// </summary>
    public string GetStringOfAllAIBonusShipDesignsTiedToHere() {
        ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();

        if ( FgDesignBackupServers.Count > 0 ) {
            bool first = true;
            for ( int i = 0; i < AIBonusTypesTiedToThisPlanet.Count; i++ ) {
                ShipType type = AIBonusTypesTiedToThisPlanet[i];

                ShipTypeData data = ShipTypeData.Dictionary[(int)type];

                // The first name goes in without a separator. Each later name is preceded by ", ".
                if ( first )
                    first = false;
                else
                    buffer.Add( ", " );
                buffer.Add( data.Name );
            }
        }

        string result = buffer.ToString();
        return result;
    }




    /// <summary>
    /// Runs at most once per planet instance. It counts the AI players' advanced research stations
    /// that are here, whether their current planet or their cold-storage planet is this one. With
    /// at least one station, it raises the per-player unlock counts and tops AvailableBonusTypes up
    /// to three types per station, choosing types with a generator seeded from the map seed.
    /// </summary>
    public void EnsurePlanetHasAvailableBonusTypesIfHasAIControlledARS() {
        if ( haveAlreadyCalledSinceStart_EnsurePlanetHasAvailableBonusTypesIfHasAIControlledARS )
            return; //just once is plenty
        // The flag is set before any early return, so a later call does nothing even if this one
        // found no stations or no candidate types.
        haveAlreadyCalledSinceStart_EnsurePlanetHasAvailableBonusTypesIfHasAIControlledARS = true;

        int numAIControlledARSThere = 0;
        for ( int i = 0; i < Game.Instance.players.Length; i++ ) {
            Player player = Game.Instance.players[i];
            if ( player.Type != PlayerType.AI )
                continue;

            for ( int j = 0; j < player.AdvancedResearchStations.Count; j++ ) {
                ForegroundObject fg = player.AdvancedResearchStations[j];
                if ( fg.CurrentPlanet != this && fg.ColdStoragePlanet != this )
                    continue;
                numAIControlledARSThere++;
            }
        }

        if ( numAIControlledARSThere <= 0 )
            return;

        // Raises each of the 8 player slots' remaining unlocks to at least the station count and
        // never lowers them. A slot at 1 with 2 stations goes to 2, while a slot at 3 stays at 3.
        for ( int i = 0; i < 8; i++ ) {
            if ( RemainingBonusShipTypeUnlocksByPlayer[i] < numAIControlledARSThere )
                RemainingBonusShipTypeUnlocksByPlayer[i] = numAIControlledARSThere;
        }

        // For example, 2 stations give a goal of 6. A planet that already has 4 types gets 2 more,
        // and one with 6 or more returns here unchanged.
        int goalAvailableBonusTypesThere = 3 * numAIControlledARSThere;
        if ( AvailableBonusTypes.Count >= goalAvailableBonusTypesThere )
            return; //sweet

        List<ShipType> potentialPendingAdditionsTypes = new List<ShipType>();
        List<ShipType> allTriedTypes = new List<ShipType>();
        // Candidates are bonus types that are not disabled and that no non-AI player has unlocked.
        // allTriedTypes keeps all of them, and potentialPendingAdditionsTypes keeps only those no
        // planet, including this one, lists yet.
        for ( int i = 0; i < DatabaseContent.AllBonusShipTypes.Length; i++ ) {
            ShipType type = DatabaseContent.AllBonusShipTypes[i];
            if ( DatabaseContent.IsTriangleOrBonusShipTypeDisabled( type, false, false ) )
                continue;

            bool humanPlayerHasIt = false;
            for ( int j = 0; j < Game.Instance.players.Length; j++ ) {
                Player player = Game.Instance.players[j];
                if ( player.Type == PlayerType.AI )
                    continue;
                if ( player.UnlockedBonusShipTypes.Contains( type ) ) {
                    humanPlayerHasIt = true;
                    break;
                }
            }

            if ( humanPlayerHasIt )
                continue;

            //ok, if we get here we found an available one
            allTriedTypes.Add( type ); //since we want all of these

            bool anyPlanetHasIt = false;
            for ( int h = 0; h < Game.Instance.planets.Count; h++ ) {
                Planet planet = Game.Instance.planets[h];
                if ( !planet.AvailableBonusTypes.Contains( type ) )
                    continue;
                anyPlanetHasIt = true;
                break;
            }

            if ( anyPlanetHasIt )
                continue;

            //ok, if we got here, this is not contained on any planet at all
            potentialPendingAdditionsTypes.Add( type );
        }

        // With no candidate at all there is nothing to add, so AvailableBonusTypes can stay below
        // the goal.
        if ( allTriedTypes.Count <= 0 )
            return;

        //OK! We have all the types we need, let's add some to meet the goal
        MersenneTwister rand = new MersenneTwister( Game.Instance.MapRandomSeed );
        // Types not yet on any planet are used first, and the rest of the candidates only once
        // those run out. Each pick is removed from both lists, so one call never adds the same
        // type twice. When both lists are empty, the remaining passes add nothing.
        for ( int i = AvailableBonusTypes.Count; i < goalAvailableBonusTypesThere; i++ ) {
            if ( potentialPendingAdditionsTypes.Count > 0 ) {
                ShipType type = potentialPendingAdditionsTypes[rand.Next( 0, potentialPendingAdditionsTypes.Count )];
                AvailableBonusTypes.Add( type );
                potentialPendingAdditionsTypes.Remove( type );
                allTriedTypes.Remove( type );
            } else if ( allTriedTypes.Count > 0 ) {
                ShipType type = allTriedTypes[rand.Next( 0, allTriedTypes.Count )];
                AvailableBonusTypes.Add( type );
                allTriedTypes.Remove( type );
            }
        }
    }

    /// <summary>
    /// Sets the three reinforcement ship types. Tutorials keep whatever is already set. A
    /// ControllingPlayer below 8 gets Fighter for all three. Otherwise, types come from the owning
    /// player's InboundWaves buy category, with each slot biased toward one special-forces role.
    /// </summary>
    public void PickNewReinforcementTypes() {
        if ( Game.Instance.CurrentTutorial != null )
            return; //don't do anything in tutorial mode, keep the defaults and scripted spawns

        ShipType primary = ShipType.None;
        ShipType secondary = ShipType.None;
        ShipType tertiary = ShipType.None;

        if ( ControllingPlayer < 8 ) {
            primary = ShipType.Fighter;
            secondary = ShipType.Fighter;
            tertiary = ShipType.Fighter;
        } else {
            // ControllingPlayer is used directly as an index into players, so this branch expects
            // an index that is 8 or higher and valid.
            Player player = Game.Instance.players[ControllingPlayer];
            Buy buy = player.AIBuyCategoriesBase[(int)BuyCategory.InboundWaves];

            List<ShipType> allTypes = new List<ShipType>();
            List<ShipType> antiBombers = new List<ShipType>();
            List<ShipType> longRanged = new List<ShipType>();
            List<ShipType> hardToKill = new List<ShipType>();
            List<ShipType> repellers = new List<ShipType>();
            List<ShipType> reclaimers = new List<ShipType>();
            List<ShipType> tractors = new List<ShipType>();
            // Each sub-type is mapped to its ship type and de-duplicated. Every type goes into
            // allTypes, and into at most one role list, chosen by its special-forces role. Roles
            // not listed in the switch only reach allTypes.
            for ( int i = 0; i < buy.SubTypes.Count; i++ ) {
                ForegroundObjectType fType = buy.SubTypes[i];
                ForegroundUnitType fData = player.UnitTypes[(int)fType];
                ShipType sType = fData.Immutable.ShipType;
                if ( !allTypes.Contains( sType ) )
                    allTypes.Add( sType );

                switch ( fData.Immutable.GetSpecialForcesRole() ) {
                    case SpecialForcesShipRole.AntiBomber:
                        if ( !antiBombers.Contains( sType ) )
                            antiBombers.Add( sType );
                        break;
                    case SpecialForcesShipRole.LongRange:
                        if ( !longRanged.Contains( sType ) )
                            longRanged.Add( sType );
                        break;
                    case SpecialForcesShipRole.CopperPlatedBastard:
                        if ( !hardToKill.Contains( sType ) )
                            hardToKill.Add( sType );
                        break;
                    case SpecialForcesShipRole.Gravity:
                        if ( !repellers.Contains( sType ) )
                            repellers.Add( sType );
                        break;
                    case SpecialForcesShipRole.Reclamator:
                        if ( !reclaimers.Contains( sType ) )
                            reclaimers.Add( sType );
                        break;
                    case SpecialForcesShipRole.Tractor:
                        if ( !tractors.Contains( sType ) )
                            tractors.Add( sType );
                        break;
                }
            }

            //now we have all the allowed types, and some particular special-cases
            int specializationMode;

            //primary
            {
                // Draws a mode and maps it to a role list. Any drawn value without a case leaves
                // specializedList null, and the helper then falls back to allTypes. The primary
                // slot maps three of its cases to anti-bombers.
                specializationMode = Game.Instance.GameRandomSim.Next( 0, DisplayOnly_MAX_ALTERNATE_GALAXY_LAYOUTS );

                List<ShipType> specializedList = null;
                switch ( specializationMode ) {
                    case 0:
                    case 1:
                    case 2:
                        specializedList = antiBombers;
                        break;
                    case 3:
                        specializedList = longRanged;
                        break;
                    case 4:
                        specializedList = hardToKill;
                        break;
                    case 5:
                        specializedList = repellers;
                        break;
                    case 6:
                        specializedList = reclaimers;
                        break;
                    case 7:
                        specializedList = tractors;
                        break;
                }

                primary = Helper_PickReinforcementType( allTypes, specializedList );
            }

            //support
            {
                // This draw uses a different case table from the primary one, adds cases 8 and 9,
                // and passes the primary pick so it is avoided when possible.
                specializationMode = Game.Instance.GameRandomSim.Next( 0, DisplayOnly_MAX_ALTERNATE_GALAXY_LAYOUTS );

                List<ShipType> specializedList = null;
                switch ( specializationMode ) {
                    case 0:
                    case 1:
                        specializedList = antiBombers;
                        break;
                    case 2:
                    case 3:
                        specializedList = longRanged;
                        break;
                    case 4:
                        specializedList = hardToKill;
                        break;
                    case 5:
                        specializedList = repellers;
                        break;
                    case 6:
                    case 7:
                        specializedList = reclaimers;
                        break;
                    case 8:
                    case 9:
                        specializedList = tractors;
                        break;
                }

                secondary = Helper_PickReinforcementType( allTypes, specializedList, primary );
            }

            //support
            {
                // The third draw has its own weighting and avoids both earlier picks when
                // possible. All three draws happen in the same order on every call, which keeps
                // the shared simulation generator in step.
                specializationMode = Game.Instance.GameRandomSim.Next( 0, DisplayOnly_MAX_ALTERNATE_GALAXY_LAYOUTS );

                List<ShipType> specializedList = null;
                switch ( specializationMode ) {
                    case 0:
                    case 1:
                        specializedList = antiBombers;
                        break;
                    case 2:
                    case 3:
                        specializedList = longRanged;
                        break;
                    case 4:
                    case 5:
                        specializedList = hardToKill;
                        break;
                    case 6:
                    case 7:
                        specializedList = repellers;
                        break;
                    case 8:
                        specializedList = reclaimers;
                        break;
                    case 9:
                        specializedList = tractors;
                        break;
                }

                tertiary = Helper_PickReinforcementType( allTypes, specializedList, primary, secondary );
            }
        }

        this.PrimaryReinforcementType = primary;
        this.SecondaryReinforcementType = secondary;
        this.TertiaryReinforcementType = tertiary;
    }

    /// <summary>
    /// Returns a random type from tryThisList if that list holds at least one type not in
    /// ShipTypesToAvoidIfPossible. Otherwise it draws from fallbackList. An empty chosen list
    /// yields Fighter.
    /// </summary>
    private static ShipType Helper_PickReinforcementType( List<ShipType> fallbackList, List<ShipType> tryThisList, params ShipType[] ShipTypesToAvoidIfPossible ) {
        bool haveRoleType = false;
        if ( tryThisList != null ) {
            for ( int i = 0; i < tryThisList.Count; i++ ) {
                if ( Configuration.ArrayContains( ShipTypesToAvoidIfPossible, tryThisList[i] ) )
                    continue;
                haveRoleType = true;
                break;
            }
        }
        if ( !haveRoleType )
            tryThisList = fallbackList;

        if ( tryThisList.Count <= 0 )
            return ShipType.Fighter;

        ShipType result = ShipType.Fighter; //start with this, just so we always have something
        int maxTries = 100;
        // Draws up to 100 times and stops at the first type not in the avoid list. If every draw
        // hits an avoided type, the last draw is returned. With fallback [A] and avoid [A], A
        // comes back after 100 draws. Each draw consumes GameRandomSim.
        while ( maxTries > 0 ) {
            maxTries--;
            result = tryThisList[Game.Instance.GameRandomSim.Next( 0, tryThisList.Count )];
            if ( !Configuration.ArrayContains( ShipTypesToAvoidIfPossible, result ) ) {
                break;
            }
        }

        return result;
    }
    
    /// <summary>
    /// Appends the planet's state as '|'-separated fields, with ':' separating items inside a list
    /// field. Positions 0 through 30 are fixed and ReadStateString reads them by index, so a field
    /// here cannot be moved or removed without changing the reader. The 0 placeholders keep later
    /// positions where the reader expects them.
    /// </summary>
    public void CreateStateString( StringBuilder Builder ) {
        bool first = true;
        // Layout: 0 number, 1 and 2 center, 3 type, 4 placeholder, 5 controller, 6 name, 7 last
        // controllers, 8 linked planet numbers, then 9 through 13 as appended below.
        Builder.Append( PlanetNumber ).Append( '|' );
        Builder.Append( GalaxyLocationOriginalCenter.X ).Append( '|' );
        Builder.Append( GalaxyLocationOriginalCenter.Y ).Append( '|' );
        Builder.Append( (int)Type ).Append( '|' );
        Builder.Append( 0 ).Append( '|' ); //old
        Builder.Append( ControllingPlayer ).Append( '|' );
        Builder.Append( Name ).Append( '|' );

        first = true;
        for ( int i = 0; i < LastKnownControllingPlayers.Length; i++ ) {
            if ( first ) first = false; else Builder.Append( ':' );
            Builder.Append( LastKnownControllingPlayers[i] );
        }
        Builder.Append( '|' );

        first = true;
        // Linked planets are stored by PlanetNumber. The reader collects these numbers into
        // LinkedPlanetIds.
        foreach ( Planet p in LinkedPlanets ) {
            if ( first ) first = false; else Builder.Append( ':' );
            Builder.Append( p.PlanetNumber );
        }
        Builder.Append( '|' );

        Builder.Append( DistanceFromFirstPlanet ).Append( '|' );
        Builder.Append( PlayerHomePlanet ).Append( '|' );
        Builder.Append( AIStrengthLevel ).Append( '|' );
        // Booleans appended directly become "True" or "False", which Convert.ToBoolean reads back.
        // Fields added later use the Configuration.WriteBool/ReadBool pair instead.
        Builder.Append( IsCoreAIPlanet ).Append( '|' );
        Builder.Append( AIStrengthLevelFinal ).Append( '|' );

        // Field 14. Each wave writes its own comma form, so ':' separates waves here while ','
        // separates values inside one wave.
        foreach ( InboundWave wave in InboundWaves ) {
            if ( first ) first = false; else Builder.Append( ':' );
            Builder.Append( wave.GetCommaString() );
        }
        Builder.Append( '|' );

        // Fields 15 to 17 follow, then 18 and 19 as ':' lists, and 20 holds flares.
        Builder.Append( AIOriginalTechLevel ).Append( '|' );
        Builder.Append( AIUpgradeTechLevelAmount ).Append( '|' );
        Builder.Append( LastScoutedGameSecond ).Append( '|' );
        first = true;
        foreach ( int val in PlanetPriorities ) {
            if ( first ) first = false; else Builder.Append( ':' );
            Builder.Append( val );
        }
        Builder.Append( '|' );
        first = true;
        foreach ( int val in PlanetPriorityLastSetBy ) {
            if ( first ) first = false; else Builder.Append( ':' );
            Builder.Append( val );
        }

        Builder.Append( '|' );
        first = true;
        foreach ( Flare flare in Flares ) {
            if ( first ) first = false; else Builder.Append( ':' );
            Builder.Append( flare.CreateStateString() );
        }

        Builder.Append( '|' );
        Builder.Append( IsDestroyed ).Append( '|' ); //5/5/2017 1.17.0 - deprecated line now
        Builder.Append( ImageTypeAddendum ).Append( '|' );
        Builder.Append( 0 ).Append( '|' ); //source of change, removed in 1.25.85 and no need to store as it was for debugging

        Builder.Append( WasOriginallyHomePlanet ).Append( '|' );

        // Field 25. Notes are stored compressed with GZip and expanded again by the reader.
        Builder.Append( Compressor.CompressStringGZip( Notes, false ) ).Append( '|' );

        Builder.Append( this.AIDefensiveLevel ).Append( '|' );
        Builder.Append( this.HasEverBeenSeen ).Append( '|' );

        first = true;
        // Field 28. Each alternate layout center that is non-zero and differs from the original
        // center is written as "index;x,y", scaled up by the galaxy width and height. With a width
        // scale of 2, x = 100 is saved as 200, and the reader divides it back to 100.
        for ( int i = 0; i < DisplayOnly_MAX_ALTERNATE_GALAXY_LAYOUTS; i++ ) {
            if ( DisplayOnly_AlternateGalaxyLayoutLocationCenters[i] == Mat.ZeroPoint || DisplayOnly_AlternateGalaxyLayoutLocationCenters[i] == GalaxyLocationOriginalCenter )
                continue;
            int x = ( DisplayOnly_AlternateGalaxyLayoutLocationCenters[i].X * Game.Instance.WidthScaleFGalaxy ).IntValue;
            int y = ( DisplayOnly_AlternateGalaxyLayoutLocationCenters[i].Y * Game.Instance.HeightScaleFGalaxy ).IntValue;
            if ( first ) first = false; else Builder.Append( ':' );
            Builder.Append( i ).Append( ';' ).Append( x ).Append( ',' ).Append( y );
        }

        Builder.Append( '|' );
        // Field 29 is the version the reader uses to decide which tail blocks to parse.
        Builder.Append( PLANET_DATA_VERSION ).Append( '|' );
        Builder.Append( this.DevelopmentLevel ).Append( '|' );
        // From field 31 on, the layout is variable: a count followed by that many types, then
        // exactly 8 per-player unlock counts, then single values in the order the reader's version
        // blocks expect.
        Builder.Append( AvailableBonusTypes.Count ).Append( '|' );
        for ( int i = 0; i < AvailableBonusTypes.Count; i++ )
            Builder.Append( (int)AvailableBonusTypes[i] ).Append( '|' );
        for ( int i = 0; i < 8; i++ )
            Builder.Append( RemainingBonusShipTypeUnlocksByPlayer[i] ).Append( '|' );

        Builder.Append( HasEverBeenControlledByHumanPlayer ).Append( '|' );

        Builder.Append( HumanCommandStationDeathRebuildStalledUntil ).Append( '|' );

        // No leading '|' is needed here because the previous field already ended with one. From
        // here on, each field is prefixed with '|' instead.
        Builder.Append( Configuration.WriteBool( IsOffroad ) );
        Builder.Append( '|' ).Append( Configuration.WriteBool( IsNomad ) );
        Builder.Append( '|' ).Append( NomadMapSeedUsedForPlacingWormholes );

        Builder.Append( '|' ).Append( (int)PrimaryReinforcementType );
        Builder.Append( '|' ).Append( (int)SecondaryReinforcementType );
        Builder.Append( '|' ).Append( (int)TertiaryReinforcementType );

        Builder.Append( '|' ).Append( (int)SubcommanderType );

        Builder.Append( '|' ).Append( LastCarrierDeployedSecondSim );

        Builder.Append( '|' ).Append( AIBonusTypesTiedToThisPlanet.Count );
        for ( int i = 0; i < AIBonusTypesTiedToThisPlanet.Count; i++ )
            Builder.Append( '|' ).Append( (int)AIBonusTypesTiedToThisPlanet[i] );

        //13 or higher
        Builder.Append( '|' ).Append( PreviouslyPerformedHackingTypes.Count );
        for ( int i = 0; i < PreviouslyPerformedHackingTypes.Count; i++ )
            Builder.Append( '|' ).Append( (int)PreviouslyPerformedHackingTypes[i] );
        Builder.Append( '|' ).Append( DecolonizingAtGameSecond );
        // Cooldowns are written as a count, then key and value pairs, taken by index from the pair
        // collection.
        int artisanHackingCooldownsByTypeCount = HackingExpirationGameSecondsByType.GetPairCount();
        Builder.Append( '|' ).Append( artisanHackingCooldownsByTypeCount );
        for ( int i = 0; i < artisanHackingCooldownsByTypeCount; i++ ) {
            Builder.Append( '|' ).Append( (int)HackingExpirationGameSecondsByType.GetPairByIndex( i ).Key );
            Builder.Append( '|' ).Append( HackingExpirationGameSecondsByType.GetPairByIndex( i ).Value );
        }
        Builder.Append( '|' ).Append( this.AvailableSalvage );

        //16 or higher
        Builder.Append( '|' ).Append( this.CurrentStarshipGuardianReinforcementBalance.RawValue );

        //18 or higher
        Builder.Append( '|' ).Append( this.CurrentFleetshipReinforcementBalance.RawValue );
        Builder.Append( '|' ).Append( this.CurrentExperimentalReinforcementBalance.RawValue );

        //19 or higher
        Builder.Append( '|' ).Append( Configuration.WriteBool( this.IsRemovedFromGame ) );

        //20 or higher
        Builder.Append( '|' ).Append( this.SuperterminalTicksToDoAfterSuperterminalDies );
        Builder.Append( '|' ).Append( this.HackingResponseSecondsToDoAfterProvocationEnds.RawValue );

        //21 or higher
        Builder.Append( '|' ).Append( this.DistanceFromHiddenExodianBlade );
        Builder.Append( '|' ).Append( Configuration.WriteBool( this.DistanceFromHiddenExodianBladeIsKnownToHumans ) );
        Builder.Append( '|' ).Append( Configuration.WriteBool( this.HasBeenCheckedForRevealingDistanceFromHiddenExodianBladeOnCapture ) );

        //PLANET_DATA_VERSION or higher
        if ( this.FgEnergyCapsules == null ) {
            Builder.Append( '|' ).Append( 0 );
        } else {
            Builder.Append( '|' ).Append( this.FgEnergyCapsules.Count );
            for ( int i = 0; i < this.FgEnergyCapsules.Count; i++ ) {
                Builder.Append( '|' ).Append( this.FgEnergyCapsules[i].LocationCenter.X );
                Builder.Append( '|' ).Append( this.FgEnergyCapsules[i].LocationCenter.Y );
            }
        }
        if ( this.FgWormholes == null ) {
            Builder.Append( '|' ).Append( 0 );
        } else {
            Builder.Append( '|' ).Append( this.FgWormholes.Count );
            for ( int i = 0; i < this.FgWormholes.Count; i++ ) {
                Builder.Append( '|' ).Append( this.FgWormholes[i].LocationCenter.X );
                Builder.Append( '|' ).Append( this.FgWormholes[i].LocationCenter.Y );
            }
        }
    }
    /// <summary>
    /// Fills this planet from a string made by CreateStateString. An empty string leaves the planet
    /// unchanged. Fields 0 to 30 are read by position, with defaults when an older string is
    /// shorter. The tail is read with a running cursor whose blocks must follow the writer's order.
    /// Lists such as InboundWaves, Flares, LinkedPlanetIds and AvailableBonusTypes are appended to,
    /// not cleared first.
    /// </summary>
    public void ReadStateString( string StateString ) {
        if ( StateString == "" )
            return;
        string[] parts = StateString.Split( '|' );

        int versionNumber = 0;
        // Strings with 29 or fewer fields count as version 0, which turns on every older-format
        // branch below.
        if ( parts.Length > 29 )
            versionNumber = Convert.ToInt32( parts[29] );

        PlanetNumber = Convert.ToInt32( parts[0] );
        GalaxyLocationOriginalCenter.X = Convert.ToInt32( parts[1] );
        GalaxyLocationOriginalCenter.Y = Convert.ToInt32( parts[2] );
        // Versions below 2 stored centers 16 units off, so both coordinates are shifted on load.
        if ( versionNumber < 2 ) {
            GalaxyLocationOriginalCenter.X += 16; //SAVE COMPAT
            GalaxyLocationOriginalCenter.Y += 16; //SAVE COMPAT
        }
        Type = (PlanetType)Convert.ToInt32( parts[3] );
        // Field 4 and later field 23 are placeholders and are skipped.
        ControllingPlayer = Convert.ToInt32( parts[5] );
        Name = parts[6];
        if ( parts.Length > 7 ) {
            if ( parts[7].Length > 0 ) {
                string[] subParts = parts[7].Split( ':' );
                for ( int k = 0; k < subParts.Length; k++ )
                    LastKnownControllingPlayers[k] = Convert.ToInt32( subParts[k] );
            }
        }
        if ( parts.Length > 8 ) {
            if ( parts[8].Length > 0 ) {
                string[] subParts = parts[8].Split( ':' );
                for ( int k = 0; k < subParts.Length; k++ )
                    LinkedPlanetIds.Add( Convert.ToInt32( subParts[k] ) );
            }
        }
        DistanceFromFirstPlanet = Convert.ToInt32( parts[9] );
        PlayerHomePlanet = Convert.ToInt32( parts[10] );

        if ( parts.Length > 11 )
            AIStrengthLevel = Convert.ToInt32( parts[11] );
        if ( parts.Length > 12 )
            IsCoreAIPlanet = Convert.ToBoolean( parts[12] );
        if ( parts.Length > 13 )
            AIStrengthLevelFinal = Convert.ToInt32( parts[13] );

        if ( parts.Length > 15 )
            AIOriginalTechLevel = Convert.ToInt32( parts[15] );
        if ( parts.Length > 16 )
            AIUpgradeTechLevelAmount = Convert.ToInt32( parts[16] );
        if ( parts.Length > 17 )
            LastScoutedGameSecond = Convert.ToInt32( parts[17] );

        if ( parts.Length > 14 ) {
            if ( parts[14].Length > 0 ) {
                string[] subParts = parts[14].Split( ':' );
                InboundWave wave = null;
                for ( int k = 0; k < subParts.Length; k++ ) {
                    wave = InboundWave.ReadCommaString( subParts[k] );
                    if ( wave != null ) {
                        InboundWaves.Add( wave );
                        // Waves go into both this planet's list and the game-wide list, in the
                        // order they are read.
                        Game.Instance.InboundWaves.Add( wave ); //add to main pool after we get them, since that list is indexed in save games
                    }
                }
            }
        }

        if ( parts.Length > 18 ) {
            if ( parts[18].Length > 0 ) {
                string[] subParts = parts[18].Split( ':' );
                for ( int k = 0; k < subParts.Length; k++ )
                    PlanetPriorities[k] = Convert.ToInt32( subParts[k] );
            }
        }

        if ( parts.Length > 19 ) {
            if ( parts[19].Length > 0 ) {
                string[] subParts = parts[19].Split( ':' );
                for ( int k = 0; k < subParts.Length; k++ )
                    PlanetPriorityLastSetBy[k] = Convert.ToInt32( subParts[k] );
            }
        }

        if ( parts.Length > 20 ) {
            if ( parts[20].Length > 0 ) {
                string[] subParts = parts[20].Split( ':' );
                foreach ( string s in subParts )
                    Flares.Add( Flare.ReadFromStateString( s, this ) );
            }
        }

        if ( parts.Length > 21 )
            IsDestroyed = Convert.ToBoolean( parts[21] ); //5/5/2017 1.17.0 - deprecated line now

        if ( parts.Length > 22 )
            ImageTypeAddendum = Convert.ToInt32( parts[22] );

        // The rotation comes from NonSimRandom, so it does not advance the simulation's generator.
        GalaxyRotationDegreesNonSim = Configuration.NonSimRandom.Next( 0, 360 );

        // Older strings without field 24 infer it from whether PlayerHomePlanet is set, meaning 0
        // or higher.
        if ( parts.Length > 24 )
            WasOriginallyHomePlanet = Convert.ToBoolean( parts[24] );
        else
            WasOriginallyHomePlanet = PlayerHomePlanet >= 0;

        if ( parts.Length > 25 )
            Notes = Compressor.DecompressStringGZip( parts[25], false );
        else
            Notes = "";

        if ( parts.Length > 26 )
            AIDefensiveLevel = Convert.ToInt32( parts[26] );
        else
            AIDefensiveLevel = 7;

        if ( parts.Length > 27 )
            HasEverBeenSeen = Convert.ToBoolean( parts[27] );
        else
            HasEverBeenSeen = false;

        // Each entry is split into its index and "x,y", then divided by the galaxy scale to undo
        // the multiplication done on save.
        if ( parts.Length > 28 ) {
            if ( parts[28].Length > 0 ) {
                string[] subParts = parts[28].Split( ':' );
                foreach ( string part in subParts ) {
                    string[] oneLayout = part.Split( ';' );
                    int layoutType = Convert.ToInt32( oneLayout[0] );
                    string[] point = oneLayout[1].Split( ',' );
                    this.DisplayOnly_AlternateGalaxyLayoutLocationCenters[layoutType] = ZenmevelPoint.Create( Convert.ToInt32( point[0] ), Convert.ToInt32( point[1] ) );
                    this.DisplayOnly_AlternateGalaxyLayoutLocationCenters[layoutType].X = ( this.DisplayOnly_AlternateGalaxyLayoutLocationCenters[layoutType].X / Game.Instance.WidthScaleFGalaxy ).IntValue;
                    this.DisplayOnly_AlternateGalaxyLayoutLocationCenters[layoutType].Y = ( this.DisplayOnly_AlternateGalaxyLayoutLocationCenters[layoutType].Y / Game.Instance.HeightScaleFGalaxy ).IntValue;
                }
            }
        }

        //up a level, after alternate locations for easier fix-up
        if ( parts.Length > 30 && parts[30].Length > 0 )
            this.DevelopmentLevel = Convert.ToInt32( parts[30] );

        // Hacking history is rebuilt from scratch because older versions stored it as scattered
        // boolean flags at several cursor positions below, and versions 13 and up store it as a
        // list.
        this.PreviouslyPerformedHackingTypes.Clear(); //start fresh

        // The cursor starts just past DevelopmentLevel. Each block below advances it by exactly as
        // many fields as it reads.
        int i = 31;

        if ( versionNumber >= 3 ) {
            if ( parts.Length > i ) {
                int length = Convert.ToInt32( parts[i] ); i++;
                for ( int j = 0; j < length; j++ ) {
                    int index = i + j;
                    if ( parts.Length > index )
                        AvailableBonusTypes.Add( (ShipType)Convert.ToInt32( parts[index] ) );
                }
                i += length;
            }
            // Only versions below 13 have this boolean. A current string has no field here, so the
            // cursor does not move.
            if ( parts.Length > i && versionNumber < 13 ) {
                if ( Convert.ToBoolean( parts[i] ) )
                    PreviouslyPerformedHackingTypes.Add( HackerType.ShipDesignHacker );
                i++;
            }
            if ( parts.Length > i ) {
                // Versions below 4 stored one boolean for all slots. True gives 0 remaining
                // unlocks to each of the 8 slots, and false gives 1.
                if ( versionNumber < 4 ) {
                    bool fullyUnlock = Convert.ToBoolean( parts[i] );
                    for ( int j = 0; j < 8; j++ ) {
                        if ( fullyUnlock )
                            RemainingBonusShipTypeUnlocksByPlayer[j] = 0;
                        else
                            RemainingBonusShipTypeUnlocksByPlayer[j] = 1;
                    }
                    i++;
                } else {
                    for ( int j = 0; j < 8; j++ ) {
                        RemainingBonusShipTypeUnlocksByPlayer[j] = Convert.ToInt32( parts[i] );
                        i++;
                    }
                }
            }
        }
        // From here on, reads are gated only by version. The fields must be present for the stated
        // version.
        if ( versionNumber >= 5 ) {
            this.HasEverBeenControlledByHumanPlayer = Convert.ToBoolean( parts[i] ); i++;
        } else {
            // Older saves infer this from whether the current controller is one of slots 0 to 7.
            this.HasEverBeenControlledByHumanPlayer = ControllingPlayer >= 0 && ControllingPlayer < 8;
        }
        if ( versionNumber >= 6 ) {
            this.HumanCommandStationDeathRebuildStalledUntil = Convert.ToInt32( parts[i] ); i++;
        }
        if ( versionNumber >= 7 ) {
            IsOffroad = Configuration.ReadBool( parts[i] ); i++;
        }
        if ( versionNumber >= 17 ) {
            IsNomad = Configuration.ReadBool( parts[i] ); i++;
            NomadMapSeedUsedForPlacingWormholes = Convert.ToInt32( parts[i] ); i++;
        }
        if ( versionNumber >= 8 ) {
            PrimaryReinforcementType = (ShipType)Convert.ToInt32( parts[i] ); i++;
            SecondaryReinforcementType = (ShipType)Convert.ToInt32( parts[i] ); i++;
            TertiaryReinforcementType = (ShipType)Convert.ToInt32( parts[i] ); i++;
        }
        if ( versionNumber >= 9 ) {
            SubcommanderType = (AISubcommanderType)Convert.ToInt32( parts[i] ); i++;
        }
        if ( versionNumber >= DisplayOnly_MAX_ALTERNATE_GALAXY_LAYOUTS ) {
            LastCarrierDeployedSecondSim = Convert.ToInt32( parts[i] ); i++;
        }
        // Versions 11 and 12 carry two hacking flags in this position. Version 13 and up replace
        // all such flags with the list read below.
        if ( versionNumber >= 11 && versionNumber < 13 ) {
            if ( Configuration.ReadBool( parts[i++] ) )
                PreviouslyPerformedHackingTypes.Add( HackerType.FabricatorHacker );
            if ( Configuration.ReadBool( parts[i++] ) )
                PreviouslyPerformedHackingTypes.Add( HackerType.AdvancedConstructorHacker );
        }
        if ( versionNumber >= 12 ) {
            int guardianLastLength = Convert.ToInt32( parts[i++] );
            for ( int j = 0; j < guardianLastLength; j++ )
                AIBonusTypesTiedToThisPlanet.Add( (ShipType)Convert.ToInt32( parts[i++] ) );
            if ( versionNumber < 13 ) {
                if ( Configuration.ReadBool( parts[i++] ) )
                    PreviouslyPerformedHackingTypes.Add( HackerType.ShipDesignCorruptor );
                if ( Configuration.ReadBool( parts[i++] ) )
                    PreviouslyPerformedHackingTypes.Add( HackerType.ShipDesignDownloader );
            }
        }
        if ( versionNumber >= 13 ) {
            int artisanHackingTypesLength = Convert.ToInt32( parts[i++] );
            for ( int j = 0; j < artisanHackingTypesLength; j++ )
                PreviouslyPerformedHackingTypes.Add( (HackerType)Convert.ToInt32( parts[i++] ) );
        }
        if ( versionNumber >= 14 ) {
            this.DecolonizingAtGameSecond = Convert.ToInt32( parts[i++] );
            int artisanHackingCooldownsByTypeCount = Convert.ToInt32( parts[i++] );
            for ( int j = 0; j < artisanHackingCooldownsByTypeCount; j++ )
                HackingExpirationGameSecondsByType.SetItemForKey( (HackerType)Convert.ToInt32( parts[i++] ), Convert.ToInt32( parts[i++] ) );
        }
        if ( versionNumber >= 15 )
            this.AvailableSalvage = Convert.ToInt32( parts[i++] );
        if ( versionNumber >= 16 ) {
            this.CurrentStarshipGuardianReinforcementBalance = FInt.Create( Convert.ToInt64( parts[i++] ), false );
        }
        if ( versionNumber >= 18 ) {
            this.CurrentFleetshipReinforcementBalance = FInt.Create( Convert.ToInt64( parts[i++] ), false );
            this.CurrentExperimentalReinforcementBalance = FInt.Create( Convert.ToInt64( parts[i++] ), false );
        }
        if ( versionNumber >= 19 ) {
            this.IsRemovedFromGame = Configuration.ReadBool( parts[i++] );
        }
        if ( versionNumber >= 20 ) {
            this.SuperterminalTicksToDoAfterSuperterminalDies = Convert.ToInt32( parts[i++] );
            this.HackingResponseSecondsToDoAfterProvocationEnds = FInt.Create( Convert.ToInt64 ( parts[i++] ), false );
        }
        if ( versionNumber >= 21 ) {
            this.DistanceFromHiddenExodianBlade = Convert.ToInt32( parts[i++] );
            this.DistanceFromHiddenExodianBladeIsKnownToHumans = Configuration.ReadBool( parts[i++] );
            this.HasBeenCheckedForRevealingDistanceFromHiddenExodianBladeOnCapture = Configuration.ReadBool( parts[i++] );
        }
        // Energy capsule and wormhole positions go only into the OnLoadOnly lists. The wormhole
        // list stays null when its count is 0; the capsule list is made even then, so that a
        // planet saved with no capsules is not given new ones.
        if ( versionNumber >= PLANET_DATA_VERSION ) {
            int pointCountx = Convert.ToInt32( parts[i++] );
            this.OnLoadOnly_MetalDepositPoints = new List<ZenmevelPoint>();
            for ( int j = 0; j < pointCountx; j++ ) {
                this.OnLoadOnly_MetalDepositPoints.Add( ZenmevelPoint.Create( Convert.ToInt32( parts[i++] ), Convert.ToInt32( parts[i++] ) ) );
            }
            pointCountx = Convert.ToInt32( parts[i++] );
            for ( int j = 0; j < pointCountx; j++ ) {
                if ( this.OnLoadOnly_WormholePoints == null )
                    this.OnLoadOnly_WormholePoints = new List<ZenmevelPoint>();
                this.OnLoadOnly_WormholePoints.Add( ZenmevelPoint.Create( Convert.ToInt32( parts[i++] ), Convert.ToInt32( parts[i++] ) ) );
            }
        }

        // Black holes draw a second rotation value from NonSimRandom, replacing the one set
        // earlier.
        if ( this.Type == PlanetType.BlackHole )
            GalaxyRotationDegreesNonSim = Configuration.NonSimRandom.Next( 0, 360 );

        // Runs last, once every stored field has been assigned.
        this.InitializeDependentVariables();
    }
}
