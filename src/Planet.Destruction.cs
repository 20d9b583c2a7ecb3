using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// This class holds information about planets, both in terms of what exists on them, and what they are displaying
/// </summary>
public partial class Planet
{
    #region methods

    #region static stuff


    /// <summary>
    /// This can just be called on the client. Images are set once, and never changed.
    /// </summary>
    public static GameImage GalaxyImage = null,
                            GalaxyMaskImage = null,

                            GalaxyHomeImage = null,
                            GalaxyHomeMaskImage = null,

                            GalaxySmallImage = null,

                            GalaxyOffroadImage = null,
                            GalaxyOffroadSmallImage = null,

                            GalaxyNomadImage = null,
                            GalaxyNomadMaskImage = null,
                            GalaxyNomadSmallImage = null,

                            GalaxyDestroyedImage = null;
    public static GameImage ShipIconImage = null,
                            ShipIconBorderImage = null,
                            StarshipIconImage = null,
                            StarshipIconBorderImage = null,
                            WarpIconImage = null,
                            WarpIconBorderImage = null,
                            WarpAndShipIconImage = null,
                            WarpAndShipIconBorderImage = null,
                            WarpAndStarshipIconImage = null,
                            WarpAndStarshipIconBorderImage = null;

    /// <summary>
    /// The radius defaults to 12 until galaxy generation overwrites it.
    /// </summary>
    public static int GalaxyRadius = 12; //will be set externally by galaxygen, do not need to save/load this

    //If this is initialized inside of the method, it leaks memory every frame. Move it to static instead
    private static Dictionary<ShipType, ShipCountData> WorkingShipCountData = new Dictionary<ShipType, ShipCountData>();
    private static List<ShipCountData> WorkingShipCountList = new List<ShipCountData>();
    private static Dictionary<int, ShipLevelCountData> WorkingShipLevelCountData = new Dictionary<int, ShipLevelCountData>();
    private static List<ShipLevelCountData> WorkingShipLevelCountList = new List<ShipLevelCountData>();

    public static string[] PlanetNameSyllables = new string[] {
                                            "xi", "xu", "nu", "wa", "ne", "ver", "nei",
                                            "sho", "shu", "chu", "chr", "isi", "ini", "ar", "qa", "qu", "tin", "to", "ock",
                                            "tic", "shlo", "urn", "burn", "fen", "fu", "fi", "ifi", "iji", "onno", "has",
                                            "ha", "he", "has", "ges", "gar", "gin", "fo", "quon", "er", "plu", "udon", "rex",
                                            "ly", "asi", "asno", "zup", "zor", "wep", "wig", "gin", "jo", "ban", "la",
                                            "lo", "lin", "lik", "gor", "da", "do", "di", "de", "du", "de", "au", "ai", "ao",
                                            "ae", "ra", "re", "rae", "ri", "ro", "yo", "yi", "ye", "yae", "uo",
                                            "mb", "so", "si", "se", "suo", "sa", "co", "cu", "ci", "ce", "cen", "me",
                                            "ma", "mu", "mi", "bu", "ba", "bo", "bi", "vil", "kin", "kil", "swo", "mel",
                                            "mic", "mik", "mich", "mar", "et", "des", "tol", "mond", "vin", "var", "char",
                                            "as", "os", "is", "ael", "ca", "rin", "ther", "vold", "lu", "lau", "le", "afr",
                                            "dor", "dic", "sic", "suc", "ra", "rib", "ro", "po", "ow", "tune", "ick", "loc",
                                            "sek", "aeo", "eliu", "lar", "geo", "or", "gio", "ios", "sav", "dis",
                                            "bul", "par", "isa", "aid", "din", "ash", "oor", "ori", "rew", "an",
                                            "dre", "tho", "mas", "ark", "lea", "ach", "zon", "ama", "ja",
                                            "jer", "ji", "je", "jo", "ju", "ko", "ka", "ku", "ki", "ke", "na", "ni",
                                            "nu", "no", "pi", "ip", "pe", "pu", "ta", "us", "ur", "uz", "uv", "ub", "un",
                                            "um", "ul", "uh", "va", "ve", "vi", "vu", "vo", "wi", "wo",
                                            "za", "zi", "hag", "rev", "enan", "tus", "qui", "tch", "haa", "gen", "ti", "pih",
                                            "phi", "il", "pan", "dem", "ic", "kal", "zar", "ius", "cau", "tio", "cha", "aos", "adm",
                                            "mir", "ral", "now", "ape", "cave", "boat", "ed",  "murd", "dur", "murder", "slov",
                                            "aki", "arran", "samu", "tether", "tooth", "bark", "bing", "bang", "boom", "yar",
                                            "har", "maty", "pira", "yaq", "yun", "hung", "dark", "sharp",
                                            "ship", "fall", "moat", "eras", "zing", "lanc", "kill", "way",
                                            "road", "door", }; //deliberately including some naughty ones to allow doors and ships to be named OR words... sneaky
    public static string[] BadNameList = new string[] { "rape" };

    private static string[] AllAltPlanetNames = null;
    public static List<string> CurrentAltPlanetNames = null;

    /// <summary>
    /// The color set below will get ignored if the planet is planet-owned. If the planet is planet-owned, just read 
    /// the color from the owner themselves.
    /// 
    /// These are indexed from the largest tier to the smallest in the base 10 colors, so if you have something like a
    /// planet that is top secret in priority, that is the planet on index 0 for the base 10.
    /// 
    /// Yes this is confusing, could be fixed, that's just how the base 10 was originally designed, as the
    /// top priority colors are also the most important visually for some purposes
    /// </summary>
    public static Color[] PlanetPriorityColorsInner = new Color[] {
                        ColorMath.FromRGB(148,148,218), //0
                        ColorMath.FromRGB(141,141,225), //1
                        ColorMath.FromRGB(127,127,239), //2

                        ColorMath.FromRGB(101, 178, 87), //3
                        ColorMath.FromRGB(83, 205, 61), //4
                        ColorMath.FromRGB(64, 234, 32), //5

                        ColorMath.FromRGB(165, 134, 61), //6
                        ColorMath.FromRGB(194, 145, 32), //7
                        ColorMath.FromRGB(226, 157, 0), //8
                        ColorMath.FromRGB(226, 89, 0), //9
                     };
	#endregion static stuff
    #region destruction
    /// <summary>
    /// Removes from the grid, but doesn't cancel any existing orders of anything trying to warp to it
    /// </summary>
    private void UnlinkFromWormholeGrid()
    {
        List<OtherObject> ToRemove = new List<OtherObject>();

        // Every wormhole on a neighbour that points here gets collected, and that neighbour drops
        // this planet from its links. A neighbour with no wormhole back keeps its link entry.
        for (int i = 0; i < LinkedPlanets.Count; i++)
        {
            Planet OtherPlanet = LinkedPlanets[i];
            for (int j = 0; j < OtherPlanet.FgWormholes.Count; j++)
            {
                OtherObject otherObject = OtherPlanet.FgWormholes[j];
                if (otherObject.MobileData.WormholeData.WormholeEndpoint != this) continue;

                if (!ToRemove.Contains(otherObject)) ToRemove.Add(otherObject);
                //the fact that this is done for +each+ linked planet's wormholes means that I don't need to do so for my own wormholes
                //IN ADDITION, it is -very important- that the wormhole that points back to -me- get unlinked, so that planets check to recreate the wormhole on their end on the next AI thread tick,
                //in case the nomad planet pops back into view, for example

                OtherPlanet.LinkedPlanets.Remove(this);
            }
        }
        //just in case, add all my wormholes to the remove
        for (int j = 0; j < FgWormholes.Count; j++)
        {
            OtherObject otherObject = FgWormholes[j];
            if (!ToRemove.Contains(otherObject)) ToRemove.Add(otherObject);
        }
        LinkedPlanets.Clear();

        // Removal comes after all the scanning so the wormhole lists being walked are not changed
        // mid-loop.
        for (int i = 0; i < ToRemove.Count; i++)
        {
            OtherObject otherObject = ToRemove[i];
            Game.Instance.RemoveOtherObject(otherObject);
        }
    }

    /// <summary>
    /// This gets wormhole orders for this planet. You can cancel them all without making reference to them first! Woo
    /// </summary>
    public void CancelAllRelatedWormholeOrders()
    {
        foreach ( ForegroundObject fo in Game.Instance.globalFgObjectsInternal.Values )
        {
            if (fo.CurrentCommands == null) continue;
            if (fo.CurrentCommands.Count <= 0) continue;
            int FirstWormholeIndex = -1;
            bool IsPartOfMovesHere = false;
            // Records the first wormhole command in the queue, whichever planet it targets. If any
            // wormhole command targets this planet, that command and everything after it are
            // removed, counting back from the end.
            for (int i = 0; i < fo.CurrentCommands.Count; i++)
            {
                UnitCommand uc = fo.CurrentCommands[i];
                if (uc.Type != UnitCommandType.Wormhole) continue;
                if (FirstWormholeIndex == -1) FirstWormholeIndex = i;
                if (uc.TargetPlanet != this) continue;

                IsPartOfMovesHere = true;
                break;
            }
            if ( !IsPartOfMovesHere )
            {
                continue;
            }
            //remove every command from the first wormhole command onward
            for ( int i = fo.CurrentCommands.Count - 1; i >= FirstWormholeIndex; i-- )
            {
                UnitCommand uc = fo.CurrentCommands[i];
                fo.RemoveCommand(uc);
            }
        }
    }

    /// <summary>
    /// Creates the wormholes this planet is missing toward its non-nomad linked planets. For a nomad planet, the wormhole back
    /// from the linked planet is created as well if it is missing.
    /// </summary>
    public void SpawnNecessaryWormholes( bool UseOldRandom, MersenneTwister MapRandomMajor = null, List<OtherObject> otherObjects = null, bool IsDuringMapgen = false )
    {
        MersenneTwister Random = MapRandomMajor;
        // A nomad uses its own seeded generator, so its wormhole placement does not advance the
        // shared map random and can be reproduced from the seed.
        if ( IsNomad ) Random = new MersenneTwister(NomadMapSeedUsedForPlacingWormholes);

        for ( int i = 0; i < LinkedPlanets.Count; i++ )
        {
            Planet otherPlanet = LinkedPlanets[i];
            if (otherPlanet.IsNomad) continue;

            OtherObject wh = GetWormholeToPlanet(otherPlanet);
            if ( wh != null ) continue;

            //not too close to anything pre-existing
            otherObjects = Helper_SpawnWormhole(UseOldRandom, otherObjects, IsDuringMapgen, Random, otherPlanet);
            // A nomad also creates the return wormhole on the linked planet when it is missing.
            // That call passes a null list, so the spacing set is rebuilt from the other planet's
            // objects.
            if (IsNomad && otherPlanet.GetWormholeToPlanet(this) == null)
                otherPlanet.Helper_SpawnWormhole(UseOldRandom, null, IsDuringMapgen, Random, this );
        }
    }
    private List<OtherObject> Helper_SpawnWormhole( bool UseOldRandom, List<OtherObject> otherObjects, bool IsDuringMapgen, MersenneTwister Random, Planet ToPlanet )
    {
        // Outside mapgen, spacing is checked against this planet's own wormholes and resources,
        // collected into a fresh list; the caller's list is replaced.
        if ( !IsDuringMapgen || otherObjects == null )
        {
            otherObjects = new List<OtherObject>();
            otherObjects.AddRange(FgWormholes);
            otherObjects.AddRange(FgResources);
        }

        bool Retry = true;
        ZenmevelPoint loc;
        int toPlanetIndex = LinkedPlanets.IndexOf(ToPlanet);
        // During mapgen, a saved wormhole point at the same index as the target in LinkedPlanets
        // is reused rather than rolled again.
        if (IsDuringMapgen && OnLoadOnly_WormholePoints != null && toPlanetIndex >= 0 && toPlanetIndex < OnLoadOnly_WormholePoints.Count)
        {
            loc = OnLoadOnly_WormholePoints[toPlanetIndex];
        }
        else
        {
            loc = ZenmevelPoint.Create(0, 0);

            int RetryCount = 0;
            while (Retry)
            {
                bool Go1000 = IsOffroad;
                if( Go1000 )
                {
                    FInt AngleRad = Mat.AngleBetweenPointsDegrees(GalaxyLocationOriginalCenter, ToPlanet.GalaxyLocationOriginalCenter);
                    //If its off-road, just put it off in that direction
                    loc = Mat.GetPointFromCircleCenter(ZenmevelPoint.Create(0, 0), (FInt)Random.Next(45000, 50000), AngleRad);
                }
                else
                {
                    loc = Mat.GetRandomPointFromCircleCenter(Random, ZenmevelPoint.Create(0, 0), 15000, 35000, UseOldRandom);
                }
                Retry = false;
                if (RetryCount < 1000)
                {
                    foreach (OtherObject oo in otherObjects)
                    {
                        // Wormhole spacing loosens as retries build up: 12000 for the first three,
                        // then 6000, then 1200, then 600. Any other object only needs 200 of
                        // clearance.
                        int minSeparationDistance = oo.TypeData.Type == ForegroundObjectType.Wormhole ? (RetryCount < 3 ? 12000 : (RetryCount < 5 ? 6000 : (RetryCount < DisplayOnly_MAX_ALTERNATE_GALAXY_LAYOUTS ? 1200 : 600))) : 200;
                        if (Mat.ApproxDistanceBetweenPointsFast(oo.LocationCenter, loc) < minSeparationDistance)
                        {
                            Retry = true;
                            break;
                        }
                    }
                    // Every failed placement counts as a retry, so the spacing loosens over time.
                    // After 1000 retries spacing is no longer checked and the last point is taken.
                    if (Retry) RetryCount++;
                }
            }
        }

        OtherObject newWH = DatabaseContent.GetNewReusableObject(loc.X, loc.Y, this, ForegroundObjectType.Wormhole);
        newWH.MobileData.WormholeData.WormholeEndpoint = ToPlanet;
        // During mapgen the new wormhole joins the shared list so later placements keep clear of
        // it.
        if (IsDuringMapgen) otherObjects.Add(newWH);

        return otherObjects;
    }

    #endregion destruction

    public int GetNumberOfGuardables()
    {
        // The orbital command station counts as one extra guardable when present.
        return this.FgNonWormholeNonSpecialForcesGuardPosts.Count + (this.OrbitalCommandStation == null ? 0 : 1);
    }

    /// <summary>
    /// By this point, either the human has died on the planet or the AI planet was seized
    /// </summary>
    public void DoCompleteDestructionLogic( Planet PlanetResponsibleIfAny )
    {
        List<Planet> AllDestroyedPlanets = new List<Planet>();
        // Index 0 is the captured planet and index 1 is the responsible one, when there is one;
        // the command-station check below skips both.
        AllDestroyedPlanets.Add(this); //order is significant -- this is the main thing that got taken over
        if (PlanetResponsibleIfAny != null && !AllDestroyedPlanets.Contains(PlanetResponsibleIfAny)) AllDestroyedPlanets.Add(PlanetResponsibleIfAny);

        Planet HumanPlanet = null;

        ForegroundObject human = EventAttackLogic.Instance.GetHumanHomeCommandStation();
        if ( human != null && human.CurrentPlanet != null )
        { 
            HumanPlanet = human.CurrentPlanet;

            // Flood fill: every planet reachable from the human home without passing through this
            // planet or the responsible one is marked 1. Linked planets still at 0 are cut off, so
            // they get destroyed as well.
            for ( int i = 0; i < Game.Instance.planets.Count; i++ )
            {
                Planet p = Game.Instance.planets[i];
                p.WorkingInt = 0;
            }

            WorkingInt = 1;
            if (PlanetResponsibleIfAny != null) PlanetResponsibleIfAny.WorkingInt = 1;
            human.CurrentPlanet.Helper_DoCompleteDestructionLogic_MarkSelfAndNeighborsRecursively(this,PlanetResponsibleIfAny);
            for ( int i = 0; i < Game.Instance.planets.Count; i++ )
            {
                Planet p = Game.Instance.planets[i];
                if (p.LinkedPlanets.Count <= 0) continue;
                if (p.WorkingInt != 0) continue;

                AllDestroyedPlanets.Add(p);
            }
        }

        bool AnyAIPlanetHasACommandStationLeft = false;
        for ( int i = 0; i < AllDestroyedPlanets.Count; i++ )
        {
            Planet p = AllDestroyedPlanets[i];
            if (p == this || p == PlanetResponsibleIfAny) continue;
            if (p.OrbitalCommandStation == null) continue;
            if (!p.OrbitalCommandStation.UnitData.Immutable.IsAIHomeCommandStation) continue;

            AnyAIPlanetHasACommandStationLeft = true;
            break;
        }

        // If a cut-off planet still holds an AI home command station, every planet that is not an
        // obstacle or off-road is destroyed, and the human is not moved.
        if ( AnyAIPlanetHasACommandStationLeft )
        {
            Planet p = null;
            for ( int i = 0; i < Game.Instance.planets.Count; i++ )
            {
                p = Game.Instance.planets[i];
                if (p.IsObstacle || p.IsOffroad) continue;

                if (p == this || p == PlanetResponsibleIfAny)
                {
                    if (p.OrbitalCommandStation != null &&
                        p.OrbitalCommandStation.UnitData.Immutable.IsAIHomeCommandStation)
                    {
                        if (PlanetResponsibleIfAny != null && PlanetResponsibleIfAny.IsNomad)
                            Achievement.ImmediatelyMarkComplete(AchievementType.EXP6_DestroyedAIHWWithNomad_Gold);
                    }
                    p.DestroyPlanet(true, true, true, true, true, true, false);
                }
                else p.DestroyPlanet(true, true, true, true, true, false, false);

            }
        }
        else
        {
            for ( int i = 0; i < AllDestroyedPlanets.Count; i++ )
            {
                Planet p = AllDestroyedPlanets[i];
                p.CancelAllRelatedWormholeOrders();
                if (p.OrbitalCommandStation != null &&
                        p.OrbitalCommandStation.UnitData.Immutable.IsAIHomeCommandStation)
                {
                    if (PlanetResponsibleIfAny != null && PlanetResponsibleIfAny.IsNomad)
                        Achievement.ImmediatelyMarkComplete(AchievementType.EXP6_DestroyedAIHWWithNomad_Gold);
                }
                p.DestroyPlanet(true, true, true, true, true, true, true);

                // If the viewed planet was destroyed and the human home survived, the view
                // switches to galaxy view over the home planet.
                if (p == Game.Instance.LocalCurrentPlanetNonSim && 
                    HumanPlanet != null && !AllDestroyedPlanets.Contains(HumanPlanet))
                {
                    Game.Instance.SetPlanet(HumanPlanet, false, false);
                    Game.Instance.ShowGalaxyView = true;
                    //don't show the alerts or the context menu for this planet again
                    AlertsWindow.Instance.ShouldBeDrawnNextGUIFrame = false;
                    ContextMenuWindow.Instance.ShouldBeDrawnNextGUIFrame = false;
                }
            }
            MinorFactionLogic_NomadPlanets.Instance.NeedToUpdateAIThreadOnWormholeGrid = true; //mark this to be refreshed, because it now knows about a planet which has been destroyed
        }
    }

    public void Helper_DoCompleteDestructionLogic_MarkSelfAndNeighborsRecursively(params Planet[] planetsToNotPathThrough)
    {
        WorkingInt = 1;
        for ( int i = 0; i < LinkedPlanets.Count; i++ )
        {
            Planet p = LinkedPlanets[i];
            // Nomad neighbours are marked as reached but not recursed through, so links through a
            // nomad never keep planets connected.
            if (p.IsNomad)
            {
                //Warp gates to them are no good
                p.WorkingInt = 1;
                continue;
            }
            if (p.WorkingInt != 0) continue;
            if (Configuration.ArrayContains(planetsToNotPathThrough, p)) continue;

            p.Helper_DoCompleteDestructionLogic_MarkSelfAndNeighborsRecursively(planetsToNotPathThrough);
        }
    }

    #region counter hack responses
    /// <summary>
    /// This will be called from HackingLogic, and try to spawn ships   
    /// based on a variety of things
    /// </summary>
    public void DoSuperterminalHackResponseTick( ZenmevelPoint TerminalLocation, ref int TerminalRechargeSeconds, bool IsPostResponse )
    {
        HackingLogic.temp_HackingResponseLoggingBuffer.Clear();
        if ( Game.Instance.GameSettings.EnableAdvancedLogging )
        {
            HackingLogic.temp_HackingResponseLoggingBuffer.Add(Configuration.ToTimespanString(Game.Instance.GameSecond)).Add('\t').Add("Counter-Superterminal-hack Spawn ");
        }

        FInt spawnStrength = HackingLogic.Instance.GetSuperterminalHackSpawnStrength(true, IsPostResponse);
        if (IsPostResponse)
        {
            // A post-response skips the wild rolls and always trades up in tech. Its strength
            // scales with the ticks left after the terminal died: 10 ticks gives base × 0.84.
            spawnStrength *= this.SuperterminalTicksToDoAfterSuperterminalDies * FInt.FromParts(0, 084);
            if ( Game.Instance.GameSettings.EnableAdvancedLogging )
            {
                HackingLogic.temp_HackingResponseLoggingBuffer.Add(Environment.NewLine).Add("since is post response, spawnStrength *= this.SuperterminalTicksToDoAfterSuperterminalDies * 0.084 = ").Add(spawnStrength.ReadableString);
            }
        }

        ZenmevelPoint LocationToSpawnRandomlyAt = ZenmevelPoint.ZeroZeroInstance;

        if (!IsPostResponse)
        {
            int maxRolls = HackingLogic.Instance.GetMaxNumberOfRollsForSuperterminalHackSpawn(true, IsPostResponse);
            int rollsDone = 0;
            FInt baseSpawnStrength = spawnStrength;
            bool hadSurge = false;
            while (rollsDone < maxRolls)
            {
                Hacking_WildRollResultType rollResult = HackingLogic.Instance.GetSuperterminalHackSpawnRollResultType(Game.Instance.GameRandomSim, true);
                rollsDone++;
                switch (rollResult)
                {
                    case Hacking_WildRollResultType.InnocuousRoll:
                        break;
                    case Hacking_WildRollResultType.ShortRangeWarpJump:
                        // (0,0) means no warp jump has been chosen yet. A second jump roll does
                        // not move the spawn point again; it adds half of the pre-roll strength
                        // instead.
                        if (LocationToSpawnRandomlyAt.X != 0 || LocationToSpawnRandomlyAt.Y != 0)
                        {
                            //already jumping somewhere, so add half of the base strength instead
                            spawnStrength += baseSpawnStrength * FInt.FromParts(0, 500);
                        }
                        else
                        {
                            LocationToSpawnRandomlyAt.X = Game.Instance.GameRandomSim.Next(5000, 50000);
                            LocationToSpawnRandomlyAt.Y = Game.Instance.GameRandomSim.Next(5000, 50000);
                            // Tops up one axis so that |X|+|Y| is at least 50000. For example
                            // X=10000 and Y=15000 leave a shortfall of 25000, which is added to
                            // one of the two axes at random.
                            int shortfall = 50000 - LocationToSpawnRandomlyAt.X - LocationToSpawnRandomlyAt.Y;
                            if (shortfall > 0)
                            {
                                if (Game.Instance.GameRandomSim.NextBool()) LocationToSpawnRandomlyAt.X += shortfall;
                                else LocationToSpawnRandomlyAt.Y += shortfall;
                            }
                            // Random sign flips spread the jump over all four quadrants. Because
                            // both axes start at 5000 or more, the point can never be (0,0), which
                            // is the value later read as "no jump rolled".
                            if (Game.Instance.GameRandomSim.NextBool()) LocationToSpawnRandomlyAt.X = -LocationToSpawnRandomlyAt.X;
                            if (Game.Instance.GameRandomSim.NextBool()) LocationToSpawnRandomlyAt.Y = -LocationToSpawnRandomlyAt.Y;
                        }
                        break;
                    case Hacking_WildRollResultType.SuperterminalSurge:
                        if (hadSurge)
                        {
                            spawnStrength += baseSpawnStrength * FInt.FromParts(0, 500);
                        }
                        else
                        {
                            // The first surge multiplies strength by half the highest AI
                            // difficulty, but only when that factor is above 1. Later surges each
                            // add half of the base strength, just as repeated jumps do.
                            FInt surgeMultiplier = Player.GetHighestAIPlayerDifficulty() / (FInt)2;
                            if (surgeMultiplier > Mat.One) spawnStrength *= surgeMultiplier;
                            hadSurge = true;
                            ZenmevelGUIManager.Instance.AddLocalMessage(Language.Current.GetValue("AISuperTerminalSurge"), ColorMath.LightRed);
                        }
                        break;
                }
                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                {
                    HackingLogic.temp_HackingResponseLoggingBuffer.Add(Environment.NewLine).Add("wild-roll:").Add(rollResult.ToString()).Add(", spawnStrength = ").Add(spawnStrength.ReadableString);
                }
            }
        }
        // If no jump was rolled, and always for a post-response, ships appear at the terminal.
        if (LocationToSpawnRandomlyAt.X == 0 && LocationToSpawnRandomlyAt.Y == 0)
            LocationToSpawnRandomlyAt = TerminalLocation;

        int TechLevelOfSpawn = 1;
        FInt setAISpawnStrength = (FInt)500;
        // Each pass either trades strength up a tech level or shortens the terminal recharge by a
        // second; the loop stops once strength is at or below 500, or when neither trade is still
        // available (tech level 5 reached, and recharge at 1 or this is a post-response).
        while (spawnStrength > setAISpawnStrength)
        {
            if (TechLevelOfSpawn < 5 && (IsPostResponse || Game.Instance.GameRandomSim.NextBool()))
            {
                // Multiplying by the old level and dividing by the new one scales strength by
                // (n-1)/n, so going from level 1 to 2 turns 1200 into 600, and going from level 2
                // to 3 turns 600 into 400.
                spawnStrength *= TechLevelOfSpawn; //since this value is normalized to a fresh carrier for every level, we're essentially doubling the spawn strength here
                TechLevelOfSpawn++;
                spawnStrength /= TechLevelOfSpawn; //now that this value is normalized to a fresh carrier for every level, we can say totalStrength /= techLevel to bring us down to just what we bought
                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                {
                    HackingLogic.temp_HackingResponseLoggingBuffer.Add(Environment.NewLine).Add("multiplied by ").Add(((FInt)(TechLevelOfSpawn - 1) / (FInt)TechLevelOfSpawn).ReadableString).Add(" to trade up to tech-level ").Add(TechLevelOfSpawn).Add(", spawnStrength = ").Add(spawnStrength.ReadableString);
                }
            }
            else if (TerminalRechargeSeconds > 1 && !IsPostResponse)
            {
                // Dividing by the old seconds and multiplying by the new ones scales strength by
                // (s-1)/s; with a recharge of 4, strength 800 becomes 600 and the recharge becomes
                // 3. This writes back to the caller through the ref parameter.
                spawnStrength /= TerminalRechargeSeconds;
                TerminalRechargeSeconds--;
                spawnStrength *= TerminalRechargeSeconds;
                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                {
                    HackingLogic.temp_HackingResponseLoggingBuffer.Add(Environment.NewLine).Add("multiplied by ").Add(((FInt)TerminalRechargeSeconds / (FInt)(TerminalRechargeSeconds + 1)).ReadableString).Add(" to reduce recharge to ").Add(TerminalRechargeSeconds).Add(", spawnStrength = ").Add(spawnStrength.ReadableString);
                }
            }
            else
                break;
        }


        Player HackingPlayer;
        // The hacking response comes from one of the two AI players in slots 8 and 9, picked at
        // random.
        if (Game.Instance.GameRandomSim.NextBool())
            HackingPlayer = Game.Instance.players[8];
        else
            HackingPlayer = Game.Instance.players[9];

        Buy b = HackingPlayer.GetBuyForRoll(Hacking_WildRollResultType.SwitchBackToNormalSpawn, TechLevelOfSpawn);
        // If there is no buy, or it has no subtypes, nothing spawns and the logging and
        // numeric-transgressor check are skipped too.
        if (b == null || b.SubTypes.Count <= 0) return;

        // A post-response always goes through barracks. A normal tick switches to barracks only
        // when more than 1500 allied units of team 1 are already on this planet.
        bool SpawnnedBarracks = IsPostResponse;
        if (!SpawnnedBarracks)
        {
            //simulating this be not spamming out so many ships that the FPS is ruined.
            if ( TeamUnits[1].AlliedUnits.Count > 1500 ) //if the AI has more than this many ships on this planet (rolling up allies here), shift to barracks spawning
                SpawnnedBarracks = true;

        }

        HackingLogic.temp_HackingResponseTypesSpawned.Clear();
        ForegroundUnitType toBuy = null;
        FInt costPer = Mat.One;
        //this is actually about the spawn strength, which is -different- from the price, which lowers the numbers a lot and also causes
        //much more complicated calculations to compute how many would already be spawned here before noting to go spend on more.
        while (spawnStrength > Mat.Zero)
        {
            toBuy = HackingPlayer.UnitTypes[(int)b.SubTypes[Game.Instance.GameRandomSim.Next(0, b.SubTypes.Count)]];
            spawnStrength -= toBuy.StrengthIgnoringMark;

            // This count is kept even when ships are bought directly, because barracks creation
            // and the log both read it afterwards.
            HackingLogic.temp_HackingResponseTypesSpawned[toBuy.Immutable.Type]++;

            if (!SpawnnedBarracks)
            {
                // Only the host issues buy commands; other clients just record the spawn and stay
                // in step through the command stream.
                if (Game.Instance.IsGameHostNonSim)
                {
                    GameCommand result = GameCommand.Create(GameCommandType.AIBuyShip, false);
                    result.Fill(-1, (int)toBuy.Immutable.Type, HackingPlayer.Number, PlanetNumber, LocationToSpawnRandomlyAt.X, LocationToSpawnRandomlyAt.Y, -165);
                    Game.Instance.RequestGameCommand(result);
                }
            }

            LocalPlayerLastAutoSpawnedNonSim = Game.Instance.GameSecond; 
            LocalPlayerLastAutoSpawnTypeNonSim = ForegroundObjectType.AISuperTerminal;
            //unlike with missile clearing, a player doesn't control the gRepeater directly, so this doesn't apply
            LocalPlayerLastAutoSpawnHowFarOverThreshold = -1;
        }

        if (SpawnnedBarracks)
        {
            ForegroundObjectType barracksType = ForegroundObjectType.AICarrier;
            ForegroundObjectType toSpawn;

            //we need barracks
            int spawnedByThisBarracks = 0;
            StringBuilder Buffer = null;
            int kind = HackingLogic.temp_HackingResponseTypesSpawned.GetPairCount();
            int numToSpawn;
            for ( int i = 0; i < kind; i++ )
            {
                toSpawn = HackingLogic.temp_HackingResponseTypesSpawned.GetPairByIndex(i).Key;
                numToSpawn = HackingLogic.temp_HackingResponseTypesSpawned.GetPairByIndex(i).Value;
                for ( int j = 0; j < numToSpawn; j++ )
                {
                    if (Buffer == null)
                    {
                        // Each barracks holds at most 1000 entries of up to 7 characters each,
                        // which sets the builder's capacity.
                        int maxCountForBarracks = 1000;
                        Buffer = new StringBuilder(maxCountForBarracks * 7); //7 characters max each, if we have a huge number of possible things you can buy, change this or remove the limit above
                    }
                    else Buffer.Append(",");
                    Buffer.Append((int)toSpawn);
                    spawnedByThisBarracks++;

                    //reset for the next time too
                    if (spawnedByThisBarracks >= 1000 || 
                        (i >= kind - 1 && j >= numToSpawn - 1))
                    {
                        if (Buffer.Length > 0)
                        {
                            if (Game.Instance.IsGameHostNonSim)
                            {
                                GameCommand result = GameCommand.Create(GameCommandType.AICreateBarracks, true);
                                result.Fill(-1, (int)barracksType, HackingPlayer.Number, PlanetNumber, LocationToSpawnRandomlyAt.X, LocationToSpawnRandomlyAt.Y, Buffer.ToString());
                                Game.Instance.RequestGameCommand(result);
                            }
                        }
                        spawnedByThisBarracks = 0;
                        Buffer = null;
                    }
                }
            }
        }

        HackingLogic.Instance.CheckForPunishTheNumericTransgressor(this, LocationToSpawnRandomlyAt, HackingPlayer.Number);

        if (Game.Instance.GameSettings.EnableAdvancedLogging)
        {
            int j;
            ForegroundObjectType spawnedTypeEntry;
            ForegroundUnitType sampleType;
            for ( j = 0; j < HackingLogic.temp_HackingResponseTypesSpawned.GetPairCount(); j++ )
            {
                spawnedTypeEntry = HackingLogic.temp_HackingResponseTypesSpawned.GetPairByIndex(j).Key;
                sampleType = HackingPlayer.UnitTypes[(int)spawnedTypeEntry];
                HackingLogic.temp_HackingResponseLoggingBuffer.Add(Environment.NewLine).Add("spawnedType:").Add(spawnedTypeEntry.ToString()).Add(" quantity:").Add(HackingLogic.temp_HackingResponseTypesSpawned.GetItemForKey(spawnedTypeEntry)).Add(" (strength-each:").Add(sampleType.StrengthIgnoringMark.ReadableString).Add(')');
            }
            HackingLogic.temp_HackingResponseLoggingBuffer.Add(Environment.NewLine).Add(Environment.NewLine);
            if (HackingLogic.temp_HackingResponseLoggingBuffer.GetLength() > 0)
            {
                Configuration.WriteToInfoFile("LogicLog_AIMechanic_CounterHacking.txt", true, true, HackingLogic.temp_HackingResponseLoggingBuffer.ToString());
                HackingLogic.temp_HackingResponseLoggingBuffer.Clear();
            }
        }
    }
    #endregion counter hack responses

    /// <summary>
    /// This just returns how much salvage the human can take off of this planet
    /// </summary>
    public FInt GetHumanSalvageRate()
    {
        FInt toReturn = Mat.Zero;

        ForegroundObject fo = this.OrbitalCommandStation;
        if (fo != null) toReturn = fo.UnitData.Immutable.SalvageRate;
        // Any spire hub adds a flat 0.1 on top of the command station's rate. With no station, the
        // rate is 0.1 with a hub and 0 without.
        if ( this.FgSpireHubs.Count > 0 )
        {
            toReturn += FInt.FromParts(0, 100); //10%
        }
        return toReturn;
    }
    #endregion methods
}
