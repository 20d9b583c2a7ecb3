/*
 * Places the opening starbases and other units of an offroad scenario on the first of its involved
 * planets. DoSeedingLogicForPlanet picks a layout from the scenario's TypeData.Type. Each layout
 * first finds this planet's normal-space neighbour and the wormhole that leads to it. It then
 * takes an anchor angle and distance from that wormhole, the origin 0,0 or the neighbour, and
 * places every unit with Mat.GetPointFromCircleCenter and
 * Helper_SpawnMinorFactionOrFirstNormalPlayerUnit. Several layouts add or drop single small bases
 * according to how earlier scenarios ended, as reported by OffroadScenarioLogic.Instance. Two
 * layouts draw random offsets.
 */
using System;
using Zenmevel.Universal;

public partial class OffroadScenario
{
    /// <summary>
    /// Takes one planet and a random source. It does nothing unless the planet is the first entry
    /// of InvolvedPlanetIDs and the scenario type has a case below. Every layout is anchored on
    /// this planet's wormhole to normal space, so if either lookup fails, the failure is reported
    /// and nothing is spawned for the planet. The Random argument is used only by the
    /// HumanMinersVsHumanMarauders and MournersArcade layouts. The rescue layout draws its extra
    /// positions from Game.Instance.GameRandomSim instead.
    /// </summary>
    public void DoSeedingLogicForPlanet( Planet Planet, MersenneTwister Random )
	{
        // IndexOf gives the planet's position in the scenario's planet list, or a negative value
        // when the planet number is absent. The position matters, not just membership, because
        // every case below seeds only position 0.
        int indexOfPlanetInInvolvedPlanets = this.InvolvedPlanetIDs.IndexOf(Planet.PlanetNumber);
        if (indexOfPlanetInInvolvedPlanets < 0)
            return; //not an involved planet at all, skip it. should be 100% of the time in these contexts, though

        // Scenario types with no case here leave the switch without seeding anything. Inside a
        // case, a break issued from the nested lookup checks leaves the whole switch, not just the
        // enclosing block. So a failed lookup abandons the rest of that layout, and units placed
        // before it in the case would stay placed.
        switch (this.TypeData.Type)
        {
            // Two rival camps tied to one wormhole. The miners gather on the wormhole itself. The
            // marauders sit twice the wormhole's distance from 0,0 away from it. Each camp gets
            // three satellite small bases plus one small base halfway between each satellite and
            // its large base, so each side has six small bases.
            case OffroadScenarioType.HumanMinersVsHumanMarauders:
                {
                    // Only the first involved planet receives units. Later planets in the list
                    // pass through this case untouched.
                    if (indexOfPlanetInInvolvedPlanets == 0)
                    {
                        // The neighbour is needed to find which wormhole on this planet leads back
                        // to normal space. In this case its galaxy position also sets the layout's
                        // heading.
                        Planet targetPlanet = this.GetNormalSpaceNeighborToPlanet(Planet);
                        if (targetPlanet == null)
                        {
                            // Reports the missing neighbour and stops. No other planet or fallback
                            // position is tried.
                            ZenmevelDebugging.ProcessAssertionFailure("OffroadScenario.DoSeedingLogicForPlanet(), type: " + this.TypeData.Type + " could not find a normal-space neighbor for first planet in scenario list");
                            break;
                        }
                        // The wormhole's centre is the origin of every distance in this layout.
                        OtherObject wormhole = Planet.GetWormholeToPlanet(targetPlanet);
                        if (wormhole == null)
                        {
                            // Without the wormhole there is no anchor point, so the layout is
                            // abandoned after reporting.
                            ZenmevelDebugging.ProcessAssertionFailure("OffroadScenario.DoSeedingLogicForPlanet(), type: " + this.TypeData.Type + " could not find a wormhole on the first planet to normal space");
                            break;
                        }
                        // The heading comes from the galaxy-map positions of the two planets
                        // (their original centres), not from positions inside the planet. The
                        // whole layout therefore turns with where the neighbour lies on the galaxy
                        // map.
                        FInt planetToPlanetAngle = Mat.AngleBetweenPointsDegrees(targetPlanet.GalaxyLocationOriginalCenter, Planet.GalaxyLocationOriginalCenter);
                        // Jitters the heading by a draw from Random.Next(-20, 20). Every later
                        // placement in this case is measured from this jittered angle. Adding,
                        // removing or reordering Random calls here shifts the whole layout for the
                        // same seed.
                        FInt oppositeAngle = this.SafeAddAngle(planetToPlanetAngle, Random.Next(-20, 20));
                        // The wormhole's distance from 0,0 becomes the unit that every distance in
                        // this layout scales from.
                        int distanceToStarbaseCircleMinP = Mat.DistanceBetweenPoints(wormhole.LocationCenter, ZenmevelPoint.ZeroZeroInstance); //planets are always near 0,0 so you can just do this
                        // Example: a wormhole 30000 from 0,0 gives Min 30000 and Max 60000. The
                        // three satellites then sit at 20000 (Max / 3), 30000 (Max / 2) and 30000
                        // (Min) from their large base.
                        int distanceToStarbaseCircleMax = distanceToStarbaseCircleMinP * 2;
                        // The marauder large base lies Max away from the wormhole along the
                        // jittered heading, 60000 in the example. Its position is computed now
                        // because the marauder satellites need it, but the base is spawned only
                        // after all miner bases.
                        ZenmevelPoint marauderLargeLoc = Mat.GetPointFromCircleCenter(wormhole.LocationCenter, distanceToStarbaseCircleMax, oppositeAngle);
                        // The miner large base sits exactly on the wormhole's centre.
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, wormhole.LocationCenter, ForegroundObjectType.HumanMinerStarbaseLarge, 1);

                        //close to starbase
                        int angleMin1 = 1;
                        int angleMax1 = 10;
                        // Integer division, so a Max of 60001 still gives 20000.
                        int distanceFromCenter1 = distanceToStarbaseCircleMax / 3;
                        // The first satellite turns off the heading by Random.Next(1, 10) degrees
                        // and is kept close to the heading. Here SafeAddAngle does the addition.
                        // The next two satellites add and wrap the angle by hand instead.
                        FInt angleUse1 = this.SafeAddAngle(oppositeAngle, Random.Next(angleMin1, angleMax1));
                        ZenmevelPoint newLoc1 = Mat.GetPointFromCircleCenter(wormhole.LocationCenter, distanceFromCenter1, angleUse1);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc1, ForegroundObjectType.HumanMinerStarbaseSmall, 1);
                        {
                            //1 unit at 50% between
                            ZenmevelPoint middleLoc = ZenmevelPoint.ZeroZeroInstance;
                            // Halfway point on the straight line from the wormhole to the first
                            // satellite: 10000 out along angleUse1 when the satellite is 20000
                            // out. Each satellite below gets the same midpoint base.
                            middleLoc.X = (wormhole.LocationCenter.X + newLoc1.X) / 2;
                            middleLoc.Y = (wormhole.LocationCenter.Y + newLoc1.Y) / 2;
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, middleLoc, ForegroundObjectType.HumanMinerStarbaseSmall, 1);
                        }

                        int angleMin3 = 45;
                        int angleMax3 = 55;
                        int distanceFromCenter3 = distanceToStarbaseCircleMax / 2;
                        // The second satellite adds a 45 to 55 degree turn directly, without
                        // SafeAddAngle. The wrap check below is what pulls the sum back toward the
                        // 0 to 360 range.
                        FInt angleUse2 = oppositeAngle + Random.Next(angleMin3, angleMax3);
                        // A single subtraction corrects only sums below 720. A sum of exactly 360
                        // is left unchanged.
                        if (angleUse2 > 360)
                            angleUse2 -= 360;
                        ZenmevelPoint newLoc2 = Mat.GetPointFromCircleCenter(wormhole.LocationCenter, distanceFromCenter3, angleUse2);
                        // In the example this second satellite lands 30000 from the wormhole,
                        // about 50 degrees off the heading.
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc2, ForegroundObjectType.HumanMinerStarbaseSmall, 1);
                        {
                            //1 unit at 50% between
                            ZenmevelPoint middleLoc = ZenmevelPoint.ZeroZeroInstance;
                            // Midpoint for the second satellite: 15000 out in the example, half of
                            // its 30000.
                            middleLoc.X = (wormhole.LocationCenter.X + newLoc2.X) / 2;
                            middleLoc.Y = (wormhole.LocationCenter.Y + newLoc2.Y) / 2;
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, middleLoc, ForegroundObjectType.HumanMinerStarbaseSmall, 1);
                        }

                        int angleMin4 = 15;
                        int angleMax4 = 25;
                        // The third satellite uses Min as its radius, so it sits as far from the
                        // wormhole as the wormhole sits from 0,0.
                        int distanceFromCenter4 = distanceToStarbaseCircleMinP;
                        // This satellite turns the other way, by Random.Next(15, 25) degrees. Two
                        // satellites lie on one side of the heading and this one on the other.
                        angleUse2 = oppositeAngle - Random.Next(angleMin4, angleMax4);
                        // One addition of 360 restores any result down to -360.
                        if (angleUse2 < 0)
                            angleUse2 += 360;
                        newLoc2 = Mat.GetPointFromCircleCenter(wormhole.LocationCenter, distanceFromCenter4, angleUse2);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc2, ForegroundObjectType.HumanMinerStarbaseSmall, 1);
                        {
                            //1 unit at 50% between
                            ZenmevelPoint middleLoc = ZenmevelPoint.ZeroZeroInstance;
                            // Midpoint for the third satellite, half of Min out from the wormhole.
                            middleLoc.X = (wormhole.LocationCenter.X + newLoc2.X) / 2;
                            middleLoc.Y = (wormhole.LocationCenter.Y + newLoc2.Y) / 2;
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, middleLoc, ForegroundObjectType.HumanMinerStarbaseSmall, 1);
                        }

                        //now marauder stuff

                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, marauderLargeLoc, ForegroundObjectType.HumanMarauderStarbaseLarge, 1);

                        //and then other local stuff
                        FInt oppositeAngle180 = oppositeAngle + 180;
                        // Single wrap. oppositeAngle plus 180 needs at most one subtraction while
                        // oppositeAngle stays below 540.
                        if (oppositeAngle180 > 360)
                            oppositeAngle180 -= 360;

                        //close to starbase
                        angleUse2 = oppositeAngle180 + Random.Next(angleMin1, angleMax1);
                        // Same turn range as the first miner satellite (angleMin1 to angleMax1),
                        // but around the reversed heading.
                        if (angleUse2 > 360)
                            angleUse2 -= 360;
                        // Marauder satellites reuse the miners' three radii and turn ranges,
                        // measured from marauderLargeLoc. In the example this one lands 20000 from
                        // the marauder base on the side facing the wormhole.
                        newLoc2 = Mat.GetPointFromCircleCenter(marauderLargeLoc, distanceFromCenter1, angleUse2);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc2, ForegroundObjectType.HumanMarauderStarbaseSmall, 1);
                        {
                            //1 unit at 50% between
                            ZenmevelPoint middleLoc = ZenmevelPoint.ZeroZeroInstance;
                            // Midpoint between the marauder large base and its first satellite.
                            middleLoc.X = (marauderLargeLoc.X + newLoc2.X) / 2;
                            middleLoc.Y = (marauderLargeLoc.Y + newLoc2.Y) / 2;
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, middleLoc, ForegroundObjectType.HumanMarauderStarbaseSmall, 1);
                        }

                        // Second marauder satellite, 45 to 55 degrees off the reversed heading at
                        // Max / 2.
                        angleUse2 = oppositeAngle180 + Random.Next(angleMin3, angleMax3);
                        if (angleUse2 > 360)
                            angleUse2 -= 360;
                        // This reuses distanceFromCenter3 from the miner half, so both camps'
                        // second satellites are the same distance from their large bases.
                        newLoc2 = Mat.GetPointFromCircleCenter(marauderLargeLoc, distanceFromCenter3, angleUse2);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc2, ForegroundObjectType.HumanMarauderStarbaseSmall, 1);
                        {
                            //1 unit at 50% between
                            ZenmevelPoint middleLoc = ZenmevelPoint.ZeroZeroInstance;
                            // Midpoint between the marauder large base and its second satellite.
                            middleLoc.X = (marauderLargeLoc.X + newLoc2.X) / 2;
                            middleLoc.Y = (marauderLargeLoc.Y + newLoc2.Y) / 2;
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, middleLoc, ForegroundObjectType.HumanMarauderStarbaseSmall, 1);
                        }

                        // Third marauder satellite, 15 to 25 degrees the other way at Min. These
                        // turn draws are the last Random calls of this case.
                        angleUse2 = oppositeAngle180 - Random.Next(angleMin4, angleMax4);
                        if (angleUse2 < 0)
                            angleUse2 += 360;
                        // In the example this satellite is 30000 from the marauder base, and the
                        // marauder base is 60000 from the wormhole.
                        newLoc2 = Mat.GetPointFromCircleCenter(marauderLargeLoc, distanceFromCenter4, angleUse2);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc2, ForegroundObjectType.HumanMarauderStarbaseSmall, 1);
                        {
                            //1 unit at 50% between
                            ZenmevelPoint middleLoc = ZenmevelPoint.ZeroZeroInstance;
                            // Midpoint between the marauder large base and its third satellite.
                            middleLoc.X = (marauderLargeLoc.X + newLoc2.X) / 2;
                            middleLoc.Y = (marauderLargeLoc.Y + newLoc2.Y) / 2;
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, middleLoc, ForegroundObjectType.HumanMarauderStarbaseSmall, 1);
                        }
                    }
                }
                break;
            // Three factions: a refugee cluster placed off the wormhole along the anchor angle,
            // and two hostile clusters placed around it, one on each side. This case makes no
            // random draws.
            case OffroadScenarioType.ZenithRefugeesVsNeinzulAstridsVsDarkSpire:
                {
                    if (indexOfPlanetInInvolvedPlanets == 0)
                    {
                        // The same lookup as every other case. The neighbour only identifies the
                        // wormhole here and plays no part in the angles.
                        Planet targetPlanet = this.GetNormalSpaceNeighborToPlanet(Planet);
                        if (targetPlanet == null)
                        {
                            // Reports the failure and abandons the layout, as in the first case.
                            ZenmevelDebugging.ProcessAssertionFailure("OffroadScenario.DoSeedingLogicForPlanet(), type: " + this.TypeData.Type + " could not find a normal-space neighbor for first planet in scenario list");
                            break;
                        }
                        OtherObject wormhole = Planet.GetWormholeToPlanet(targetPlanet);
                        if (wormhole == null)
                        {
                            ZenmevelDebugging.ProcessAssertionFailure("OffroadScenario.DoSeedingLogicForPlanet(), type: " + this.TypeData.Type + " could not find a wormhole on the first planet to normal space");
                            break;
                        }
                        // Angle between the wormhole and 0,0 as Mat.AngleBetweenPointsDegrees
                        // reports it. Every position in this case comes from this angle and the
                        // wormhole's distance.
                        FInt galaxyCenterInwards = Mat.AngleBetweenPointsDegrees(wormhole.LocationCenter, ZenmevelPoint.ZeroZeroInstance);
                        // The wormhole's distance from 0,0 scales the refugee placement below.
                        int distToWormhole = Mat.DistanceBetweenPoints(wormhole.LocationCenter, ZenmevelPoint.ZeroZeroInstance);
                        // The refugee large base lies the wormhole's own distance plus 15000 from
                        // the wormhole. For a wormhole 30000 from 0,0, that is 45000.
                        ZenmevelPoint zenithLoc = Mat.GetPointFromCircleCenter(wormhole.LocationCenter, distToWormhole + 15000, galaxyCenterInwards);
                        // The two hostile bases sit 150 and 210 degrees round from the anchor
                        // angle, 30 degrees either side of its reverse. They are mirror images of
                        // each other about the anchor line.
                        FInt neinzulAngle = this.SafeAddAngle(galaxyCenterInwards, 150);
                        // Both hostile large bases are 50000 from the refugee base, not from the
                        // wormhole.
                        ZenmevelPoint neinzulLoc = Mat.GetPointFromCircleCenter(zenithLoc, 50000, neinzulAngle);
                        FInt darkSpireAngle = this.SafeAddAngle(galaxyCenterInwards, 210);
                        ZenmevelPoint darkSpireLoc = Mat.GetPointFromCircleCenter(zenithLoc, 50000, darkSpireAngle);

                        //zenith starbases
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, zenithLoc, ForegroundObjectType.ZenithRefugeeStarbaseLarge, 1);

                        // One radius, 15000, serves every small base in this case.
                        int distFromLargeCenter = 15000;
                        // Four refugee small bases at quarter turns around their large base,
                        // starting on the anchor angle itself.
                        FInt angle = galaxyCenterInwards;
                        FInt angle2 = this.SafeAddAngle(galaxyCenterInwards, 90);
                        FInt angle3 = this.SafeAddAngle(galaxyCenterInwards, 180);
                        FInt angle4 = this.SafeAddAngle(galaxyCenterInwards, 270);
                        ZenmevelPoint newLoc = Mat.GetPointFromCircleCenter(zenithLoc, distFromLargeCenter, angle);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.ZenithRefugeeStarbaseSmall, 1);
                        newLoc = Mat.GetPointFromCircleCenter(zenithLoc, distFromLargeCenter, angle2);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.ZenithRefugeeStarbaseSmall, 1);
                        newLoc = Mat.GetPointFromCircleCenter(zenithLoc, distFromLargeCenter, angle3);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.ZenithRefugeeStarbaseSmall, 1);
                        newLoc = Mat.GetPointFromCircleCenter(zenithLoc, distFromLargeCenter, angle4);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.ZenithRefugeeStarbaseSmall, 1);

                        //neinzul astrid starbases
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, neinzulLoc, ForegroundObjectType.NeinzulAstridStarbaseLarge, 1);
                        // Reversing the angle that placed the Neinzul base from the refugee base
                        // points back toward the refugees. The Neinzul small base on that line
                        // faces them, and the other two fan out 40 degrees either side.
                        FInt oppositeAngle = this.SafeAddAngle(neinzulAngle, 180);
                        angle = oppositeAngle;
                        // Negative offsets go through SafeAddAngle as well.
                        angle2 = this.SafeAddAngle(oppositeAngle, -40);
                        angle3 = this.SafeAddAngle(oppositeAngle, 40);
                        newLoc = Mat.GetPointFromCircleCenter(neinzulLoc, distFromLargeCenter, angle);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.NeinzulAstridStarbaseSmall, 1);
                        newLoc = Mat.GetPointFromCircleCenter(neinzulLoc, distFromLargeCenter, angle2);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.NeinzulAstridStarbaseSmall, 1);
                        newLoc = Mat.GetPointFromCircleCenter(neinzulLoc, distFromLargeCenter, angle3);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.NeinzulAstridStarbaseSmall, 1);

                        //dark spire starbases
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, darkSpireLoc, ForegroundObjectType.DarkSpireStarbaseLarge, 1);
                        // The same three-base fan for the dark spire, reversed from
                        // darkSpireAngle. Both hostile groups present their small bases toward the
                        // refugee cluster.
                        oppositeAngle = this.SafeAddAngle(darkSpireAngle, 180);
                        angle = oppositeAngle;
                        angle2 = this.SafeAddAngle(oppositeAngle, -40);
                        angle3 = this.SafeAddAngle(oppositeAngle, 40);
                        // In the example, these small bases are 15000 from the dark spire base and
                        // at least 35000 from the refugee base.
                        newLoc = Mat.GetPointFromCircleCenter(darkSpireLoc, distFromLargeCenter, angle);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.DarkSpireStarbaseSmall, 1);
                        newLoc = Mat.GetPointFromCircleCenter(darkSpireLoc, distFromLargeCenter, angle2);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.DarkSpireStarbaseSmall, 1);
                        newLoc = Mat.GetPointFromCircleCenter(darkSpireLoc, distFromLargeCenter, angle3);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.DarkSpireStarbaseSmall, 1);
                    }
                }
                break;
            // One small mourner base plus twenty dimensional prison controllers scattered around
            // 0,0.
            case OffroadScenarioType.MournersArcade: //**simpler arcade version
                {
                    if (indexOfPlanetInInvolvedPlanets == 0)
                    {
                        // The neighbour is used only to pick the wormhole. The prison ring below
                        // does not depend on it.
                        Planet targetPlanet = this.GetNormalSpaceNeighborToPlanet(Planet);
                        if (targetPlanet == null)
                        {
                            // On failure nothing is spawned for this layout, including the prison
                            // controllers.
                            ZenmevelDebugging.ProcessAssertionFailure("OffroadScenario.DoSeedingLogicForPlanet(), type: " + this.TypeData.Type + " could not find a normal-space neighbor for first planet in scenario list");
                            break;
                        }
                        OtherObject wormhole = Planet.GetWormholeToPlanet(targetPlanet);
                        if (wormhole == null)
                        {
                            ZenmevelDebugging.ProcessAssertionFailure("OffroadScenario.DoSeedingLogicForPlanet(), type: " + this.TypeData.Type + " could not find a wormhole on the first planet to normal space");
                            break;
                        }
                        // Same anchor angle as in the other layouts, taken between the wormhole
                        // and 0,0.
                        FInt galaxyCenterInwards = Mat.AngleBetweenPointsDegrees(wormhole.LocationCenter, ZenmevelPoint.ZeroZeroInstance);
                        int distToWormhole = Mat.DistanceBetweenPoints(wormhole.LocationCenter, ZenmevelPoint.ZeroZeroInstance);
                        // The radius is the wormhole's distance from 0,0 minus 5000. If the angle
                        // points from the wormhole toward 0,0, this lands 5000 short of the
                        // origin. A wormhole nearer than 5000 gives a negative radius, which is
                        // passed on unchanged.
                        ZenmevelPoint starbaseLoc = Mat.GetPointFromCircleCenter(wormhole.LocationCenter, distToWormhole - 5000, galaxyCenterInwards);

                        //starbase
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, starbaseLoc, ForegroundObjectType.NeinzulMournerStarbaseSmall, 1);

                        // Each controller position is drawn on its own, with no spacing check
                        // against the others or against the starbase.
                        int numberThingsAroundInCircle = 20;
                        // Controllers land in the ring between 20000 and 40000 from 0,0, measured
                        // from the origin rather than from the wormhole.
                        int dimPrisonMinDist = 20000;
                        int dimPrisonMaxDist = 40000;
                        for (int i = 0; i < numberThingsAroundInCircle; i++)
                        {
                            // Every iteration draws from Random. The count of 20 therefore fixes
                            // how far this layout advances the generator.
                            ZenmevelPoint loc = Mat.GetRandomPointFromCircleCenter(Random, ZenmevelPoint.ZeroZeroInstance, dimPrisonMinDist, dimPrisonMaxDist, false);
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, loc, ForegroundObjectType.DimensionalPrisonController, 1);
                        }
                    }
                }
                break;
            case OffroadScenarioType.GraySpireArcade: //**simpler arcade version
                {
                    if (indexOfPlanetInInvolvedPlanets == 0)
                    {
                        // Same neighbour and wormhole lookup as the other layouts.
                        Planet targetPlanet = this.GetNormalSpaceNeighborToPlanet(Planet);
                        if (targetPlanet == null)
                        {
                            // Abandons the layout, so neither gray spire base appears.
                            ZenmevelDebugging.ProcessAssertionFailure("OffroadScenario.DoSeedingLogicForPlanet(), type: " + this.TypeData.Type + " could not find a normal-space neighbor for first planet in scenario list");
                            break;
                        }
                        OtherObject wormhole = Planet.GetWormholeToPlanet(targetPlanet);
                        if (wormhole == null)
                        {
                            ZenmevelDebugging.ProcessAssertionFailure("OffroadScenario.DoSeedingLogicForPlanet(), type: " + this.TypeData.Type + " could not find a wormhole on the first planet to normal space");
                            break;
                        }
                        // Anchor angle between the wormhole and 0,0.
                        FInt galaxyCenterInwards = Mat.AngleBetweenPointsDegrees(wormhole.LocationCenter, ZenmevelPoint.ZeroZeroInstance);
                        int distToWormhole = Mat.DistanceBetweenPoints(wormhole.LocationCenter, ZenmevelPoint.ZeroZeroInstance);
                        // The large base lies 20000 short of the wormhole's own distance along the
                        // anchor angle. With a wormhole 30000 from 0,0, that is 10000 from the
                        // wormhole. Distances under 20000 give a negative radius.
                        ZenmevelPoint starbaseLoc = Mat.GetPointFromCircleCenter(wormhole.LocationCenter, distToWormhole - 20000, galaxyCenterInwards);
                        //starbase
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, starbaseLoc, ForegroundObjectType.GraySpireStarbaseLarge, 1);

                        // The small base sits on the same line, 15000 further along than the large
                        // base (distance minus 5000 versus minus 20000). In the example that is
                        // 25000 from the wormhole.
                        starbaseLoc = Mat.GetPointFromCircleCenter(wormhole.LocationCenter, distToWormhole - 5000, galaxyCenterInwards);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, starbaseLoc, ForegroundObjectType.GraySpireStarbaseSmall, 1);
                    }
                }
                break;
            case OffroadScenarioType.ZenithRefugeesVZenithArchitectsAndColonyShips:
                {
                    if (indexOfPlanetInInvolvedPlanets == 0)
                    {
                        // Same lookup. A failure skips both the refugee and the architect bases.
                        Planet targetPlanet = this.GetNormalSpaceNeighborToPlanet(Planet);
                        if (targetPlanet == null)
                        {
                            // Reported and abandoned as in the other cases.
                            ZenmevelDebugging.ProcessAssertionFailure("OffroadScenario.DoSeedingLogicForPlanet(), type: " + this.TypeData.Type + " could not find a normal-space neighbor for first planet in scenario list");
                            break;
                        }
                        OtherObject wormhole = Planet.GetWormholeToPlanet(targetPlanet);
                        if (wormhole == null)
                        {
                            ZenmevelDebugging.ProcessAssertionFailure("OffroadScenario.DoSeedingLogicForPlanet(), type: " + this.TypeData.Type + " could not find a wormhole on the first planet to normal space");
                            break;
                        }
                        // Anchor angle between the wormhole and 0,0. All positions here derive
                        // from it, with no random draws.
                        FInt galaxyCenterInwards = Mat.AngleBetweenPointsDegrees(wormhole.LocationCenter, ZenmevelPoint.ZeroZeroInstance);
                        int distToWormhole = Mat.DistanceBetweenPoints(wormhole.LocationCenter, ZenmevelPoint.ZeroZeroInstance);
                        // Refugee large base at the wormhole's distance minus 5000 along the
                        // anchor angle, the same spot the mourner arcade uses for its starbase.
                        ZenmevelPoint zenithLoc = Mat.GetPointFromCircleCenter(wormhole.LocationCenter, distToWormhole - 5000, galaxyCenterInwards);

                        //zenith starbases
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, zenithLoc, ForegroundObjectType.ZenithRefugeeStarbaseLarge, 1);

                        // Refugee small bases sit 12000 out. Architect bases sit 12000 plus 17000,
                        // which is 29000, out on the same four lines.
                        int distFromLargeCenter = 12000;
                        int distFromLargeCenter2 = 17000;
                        // Offsets of 60, 120, 240 and 300 degrees leave a 120 degree gap around
                        // the anchor direction and another around its reverse. No base sits on the
                        // anchor line itself.
                        FInt angle = this.SafeAddAngle(galaxyCenterInwards, 60);
                        FInt angle2 = this.SafeAddAngle(galaxyCenterInwards, 120);
                        FInt angle3 = this.SafeAddAngle(galaxyCenterInwards, 240);
                        FInt angle4 = this.SafeAddAngle(galaxyCenterInwards, 300);
                        // Each refugee small base is placed 12000 from the refugee large base.
                        ZenmevelPoint newLoc = Mat.GetPointFromCircleCenter(zenithLoc, distFromLargeCenter, angle);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.ZenithRefugeeStarbaseSmall, 1);
                        newLoc = Mat.GetPointFromCircleCenter(zenithLoc, distFromLargeCenter, angle2);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.ZenithRefugeeStarbaseSmall, 1);
                        newLoc = Mat.GetPointFromCircleCenter(zenithLoc, distFromLargeCenter, angle3);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.ZenithRefugeeStarbaseSmall, 1);
                        newLoc = Mat.GetPointFromCircleCenter(zenithLoc, distFromLargeCenter, angle4);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.ZenithRefugeeStarbaseSmall, 1);

                        //zenith architects starbases
                        newLoc = Mat.GetPointFromCircleCenter(zenithLoc, distFromLargeCenter + distFromLargeCenter2, angle); //extra distance involved to give time for structure to build before invasion proceeds
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.ZenithArchitectStarbaseSmall, 1);
                        newLoc = Mat.GetPointFromCircleCenter(zenithLoc, distFromLargeCenter + distFromLargeCenter2, angle2);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.ZenithArchitectStarbaseSmall, 1);
                        newLoc = Mat.GetPointFromCircleCenter(zenithLoc, distFromLargeCenter + distFromLargeCenter2, angle3);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.ZenithArchitectStarbaseSmall, 1);
                        newLoc = Mat.GetPointFromCircleCenter(zenithLoc, distFromLargeCenter + distFromLargeCenter2, angle4);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.ZenithArchitectStarbaseSmall, 1);
                    }
                }
                break;
            case OffroadScenarioType.HumanRebelsRoamingEnclaveRescue:
                {
                    if (indexOfPlanetInInvolvedPlanets == 0)
                    {
                        // Same lookup. A failure means no resistance, shadow or enclave is placed.
                        Planet targetPlanet = this.GetNormalSpaceNeighborToPlanet(Planet);
                        if (targetPlanet == null)
                        {
                            // Reported and abandoned as in the other cases.
                            ZenmevelDebugging.ProcessAssertionFailure("OffroadScenario.DoSeedingLogicForPlanet(), type: " + this.TypeData.Type + " could not find a normal-space neighbor for first planet in scenario list");
                            break;
                        }
                        OtherObject wormhole = Planet.GetWormholeToPlanet(targetPlanet);
                        if (wormhole == null)
                        {
                            ZenmevelDebugging.ProcessAssertionFailure("OffroadScenario.DoSeedingLogicForPlanet(), type: " + this.TypeData.Type + " could not find a wormhole on the first planet to normal space");
                            break;
                        }
                        // Anchor angle between the wormhole and 0,0. Every placement in this case
                        // lies on or beside this line.
                        FInt galaxyCenterInwards = Mat.AngleBetweenPointsDegrees(wormhole.LocationCenter, ZenmevelPoint.ZeroZeroInstance);
                        // The wormhole's distance from 0,0 scales the small bases, the shadow and
                        // the enclave, but not the large base.
                        int distToWormhole = Mat.DistanceBetweenPoints(wormhole.LocationCenter, ZenmevelPoint.ZeroZeroInstance);
                        // The resistance large base is a fixed 10000 from the wormhole, unlike the
                        // rest of this case.
                        ZenmevelPoint resistanceLargeLoc = Mat.GetPointFromCircleCenter(wormhole.LocationCenter, 10000, galaxyCenterInwards);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, resistanceLargeLoc, ForegroundObjectType.HumanResistanceStarbaseLarge, 1);

                        // The central small base is at the wormhole's distance minus 20000 along
                        // the anchor angle.
                        ZenmevelPoint resistanceSmallLoc = Mat.GetPointFromCircleCenter(wormhole.LocationCenter, distToWormhole - 20000, galaxyCenterInwards);
                        // Quarter turns either side of the anchor give the directions for the two
                        // outer small bases.
                        FInt angleUp = this.SafeAddAngle(galaxyCenterInwards, 90);
                        FInt angleDown = this.SafeAddAngle(galaxyCenterInwards, 270);
                        // The two outer small bases are 20000 either side of the central one,
                        // making a row of three across the anchor line.
                        ZenmevelPoint resistanceSmallLoc2 = Mat.GetPointFromCircleCenter(resistanceSmallLoc, 20000, angleUp);
                        ZenmevelPoint resistanceSmallLoc3 = Mat.GetPointFromCircleCenter(resistanceSmallLoc, 20000, angleDown);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, resistanceSmallLoc, ForegroundObjectType.HumanResistanceStarbaseSmall, 1);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, resistanceSmallLoc2, ForegroundObjectType.HumanResistanceStarbaseSmall, 1);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, resistanceSmallLoc3, ForegroundObjectType.HumanResistanceStarbaseSmall, 1);

                        // The first ravenous shadow is placed at the wormhole's distance plus
                        // 20000. When the wormhole is 30000 from 0,0, that is 50000 from the
                        // wormhole.
                        ZenmevelPoint danger = Mat.GetPointFromCircleCenter(wormhole.LocationCenter, distToWormhole + 20000, galaxyCenterInwards);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, danger, ForegroundObjectType.RavenousShadow, 1);
                        // Extra shadows depend on the champion count that OffroadScenarioLogic
                        // reports.
                        int numberOfChampsInGame = OffroadScenarioLogic.Instance.GetNumberOfChampionsInGame();
                        if (numberOfChampsInGame > 2)
                        {
                            // Integer division of (n minus 1) by 2: 3 or 4 champions add one
                            // shadow, and 5 or 6 add two. The check above admits only counts above
                            // 2.
                            int numberOfExtraShadows = (numberOfChampsInGame - 1) / 2;
                            for (int i = 0; i < numberOfExtraShadows; i++)
                            {
                                // Extra shadows are scattered 8000 to 12000 around the first one.
                                // They draw from Game.Instance.GameRandomSim rather than the
                                // Random argument, so the passed generator's sequence is not
                                // advanced here.
                                ZenmevelPoint shadowLoc2 = Mat.GetRandomPointFromCircleCenter(Game.Instance.GameRandomSim, danger, 8000, 12000, false);
                                this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, shadowLoc2, ForegroundObjectType.RavenousShadow, 1);
                            }
                        }

                        // The roaming enclave is placed furthest out, at the wormhole's distance
                        // plus 45000. That is 25000 beyond the first shadow on the same line.
                        ZenmevelPoint planetLoc = Mat.GetPointFromCircleCenter(wormhole.LocationCenter, distToWormhole + 45000, galaxyCenterInwards);
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, planetLoc, ForegroundObjectType.NebulaFleeingPlayerAllyRoamingEnclave, 1);
                    }
                }
                break;
            case OffroadScenarioType.HumanRebelsAndNeinzulMournersVsZenithArchitectsAndDarkSpire:
                {
                    if (indexOfPlanetInInvolvedPlanets == 0)
                    {
                        // Same lookup. A failure skips all four groups.
                        Planet targetPlanet = this.GetNormalSpaceNeighborToPlanet(Planet);
                        if (targetPlanet == null)
                        {
                            // Reported and abandoned as in the other cases.
                            ZenmevelDebugging.ProcessAssertionFailure("OffroadScenario.DoSeedingLogicForPlanet(), type: " + this.TypeData.Type + " could not find a normal-space neighbor for first planet in scenario list");
                            break;
                        }
                        OtherObject wormhole = Planet.GetWormholeToPlanet(targetPlanet);
                        if (wormhole == null)
                        {
                            ZenmevelDebugging.ProcessAssertionFailure("OffroadScenario.DoSeedingLogicForPlanet(), type: " + this.TypeData.Type + " could not find a wormhole on the first planet to normal space");
                            break;
                        }
                        // Anchor angle between the wormhole and 0,0. Only its direction is used in
                        // this case, never the wormhole's distance.
                        FInt galaxyCenterInwards = Mat.AngleBetweenPointsDegrees(wormhole.LocationCenter, ZenmevelPoint.ZeroZeroInstance);
                        // The reverse of the anchor is the reference for all four groups.
                        FInt oppositeAngle = this.SafeAddAngle(galaxyCenterInwards, 180);
                        // Offsets of 45, 135, 225 and 315 degrees place the four large bases on
                        // the diagonals, a quarter turn apart.
                        FInt oppositeAngleToTopRight = this.SafeAddAngle(oppositeAngle, 45);
                        FInt oppositeAngleToBottomRight = this.SafeAddAngle(oppositeAngle, 315);
                        FInt oppositeAngleToTopLeft = this.SafeAddAngle(oppositeAngle, 135);
                        FInt oppositeAngleToBottomLeft = this.SafeAddAngle(oppositeAngle, 225);
                        // These large bases are 30000 from 0,0, measured from the origin rather
                        // than from the wormhole.
                        ZenmevelPoint resistanceLargeLoc = Mat.GetPointFromCircleCenter(ZenmevelPoint.ZeroZeroInstance, 30000, oppositeAngleToTopRight);
                        // minerLargeLoc holds the NeinzulMourner large base in this case.
                        ZenmevelPoint minerLargeLoc = Mat.GetPointFromCircleCenter(ZenmevelPoint.ZeroZeroInstance, 30000, oppositeAngleToBottomRight);
                        ZenmevelPoint architectLargeLoc = Mat.GetPointFromCircleCenter(ZenmevelPoint.ZeroZeroInstance, 30000, oppositeAngleToTopLeft);
                        ZenmevelPoint spireLargeLoc = Mat.GetPointFromCircleCenter(ZenmevelPoint.ZeroZeroInstance, 30000, oppositeAngleToBottomLeft);
                        // Small bases lie 10000 from their large base. One points along the large
                        // base's angle plus 180, back toward 0,0, and the other two sit 40 degrees
                        // either side of it.
                        FInt distFromLargeStarbase = 10000;
                        int suppressAngle = 40;

                        //resistance
                        ZenmevelPoint newLoc = resistanceLargeLoc;
                        FInt angle = oppositeAngleToTopRight;
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.HumanResistanceStarbaseLarge, 1);
                        // The 140 and 220 degree flank bases (180 minus 40 and 180 plus 40) are
                        // placed in every run of this case. Only the middle one depends on earlier
                        // results.
                        ZenmevelPoint starbaseLoc = Mat.GetPointFromCircleCenter(newLoc, distFromLargeStarbase, this.SafeAddAngle(angle, 180 - suppressAngle));
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, starbaseLoc, ForegroundObjectType.HumanResistanceStarbaseSmall, 1);
                        // The middle resistance base is added only when the count of
                        // unsuccessfully completed HumanRebelsRoamingEnclaveRescue scenarios is
                        // zero or less. Each group therefore has two or three small bases.
                        if (OffroadScenarioLogic.Instance.GetNumberOfScenariosOfTypeCompletedUnsuccessfully(OffroadScenarioType.HumanRebelsRoamingEnclaveRescue) <= 0)
                        {
                            starbaseLoc = Mat.GetPointFromCircleCenter(newLoc, distFromLargeStarbase, this.SafeAddAngle(angle, 180));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, starbaseLoc, ForegroundObjectType.HumanResistanceStarbaseSmall, 1);
                        }
                        starbaseLoc = Mat.GetPointFromCircleCenter(newLoc, distFromLargeStarbase, this.SafeAddAngle(angle, 180 + suppressAngle));
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, starbaseLoc, ForegroundObjectType.HumanResistanceStarbaseSmall, 1);

                        //mourners
                        newLoc = minerLargeLoc;
                        angle = oppositeAngleToBottomRight;
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.NeinzulMournerStarbaseLarge, 1);
                        starbaseLoc = Mat.GetPointFromCircleCenter(newLoc, distFromLargeStarbase, this.SafeAddAngle(angle, 180 - suppressAngle));
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, starbaseLoc, ForegroundObjectType.NeinzulMournerStarbaseSmall, 1);
                        // The mourner middle base depends on the MournersArcade count instead.
                        if (OffroadScenarioLogic.Instance.GetNumberOfScenariosOfTypeCompletedUnsuccessfully(OffroadScenarioType.MournersArcade) <= 0)
                        {
                            starbaseLoc = Mat.GetPointFromCircleCenter(newLoc, distFromLargeStarbase, this.SafeAddAngle(angle, 180));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, starbaseLoc, ForegroundObjectType.NeinzulMournerStarbaseSmall, 1);
                        }
                        starbaseLoc = Mat.GetPointFromCircleCenter(newLoc, distFromLargeStarbase, this.SafeAddAngle(angle, 180 + suppressAngle));
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, starbaseLoc, ForegroundObjectType.NeinzulMournerStarbaseSmall, 1);

                        //architects
                        newLoc = architectLargeLoc;
                        angle = oppositeAngleToTopLeft;
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.ZenithArchitectStarbaseLarge, 1);
                        starbaseLoc = Mat.GetPointFromCircleCenter(newLoc, distFromLargeStarbase, this.SafeAddAngle(angle, 180 - suppressAngle));
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, starbaseLoc, ForegroundObjectType.ZenithArchitectStarbaseSmall, 1);
                        // The architect middle base uses the same rescue count as the resistance.
                        // The spire below uses the same arcade count as the mourners. Each earlier
                        // result therefore adds or removes one base on each side of the matchup
                        // this case names.
                        if (OffroadScenarioLogic.Instance.GetNumberOfScenariosOfTypeCompletedUnsuccessfully(OffroadScenarioType.HumanRebelsRoamingEnclaveRescue) <= 0)
                        {
                            starbaseLoc = Mat.GetPointFromCircleCenter(newLoc, distFromLargeStarbase, this.SafeAddAngle(angle, 180));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, starbaseLoc, ForegroundObjectType.ZenithArchitectStarbaseSmall, 1);
                        }
                        starbaseLoc = Mat.GetPointFromCircleCenter(newLoc, distFromLargeStarbase, this.SafeAddAngle(angle, 180 + suppressAngle));
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, starbaseLoc, ForegroundObjectType.ZenithArchitectStarbaseSmall, 1);

                        //spire
                        newLoc = spireLargeLoc;
                        angle = oppositeAngleToBottomLeft;
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.DarkSpireStarbaseLarge, 1);
                        starbaseLoc = Mat.GetPointFromCircleCenter(newLoc, distFromLargeStarbase, this.SafeAddAngle(angle, 180 - suppressAngle));
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, starbaseLoc, ForegroundObjectType.DarkSpireStarbaseSmall, 1);
                        // Keyed to MournersArcade, matching the mourner group above.
                        if (OffroadScenarioLogic.Instance.GetNumberOfScenariosOfTypeCompletedUnsuccessfully(OffroadScenarioType.MournersArcade) <= 0)
                        {
                            starbaseLoc = Mat.GetPointFromCircleCenter(newLoc, distFromLargeStarbase, this.SafeAddAngle(angle, 180));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, starbaseLoc, ForegroundObjectType.DarkSpireStarbaseSmall, 1);
                        }
                        starbaseLoc = Mat.GetPointFromCircleCenter(newLoc, distFromLargeStarbase, this.SafeAddAngle(angle, 180 + suppressAngle));
                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, starbaseLoc, ForegroundObjectType.DarkSpireStarbaseSmall, 1);
                    }
                }
                break;
            case OffroadScenarioType.HumanMinersAndZenithRefugeesAndGraySpireVsHumanMaraudersAndNeinzulAstrids:
                {
                    if (indexOfPlanetInInvolvedPlanets == 0)
                    {
                        // Same lookup. A failure skips all five groups.
                        Planet targetPlanet = this.GetNormalSpaceNeighborToPlanet(Planet);
                        if (targetPlanet == null)
                        {
                            // Reported and abandoned as in the other cases.
                            ZenmevelDebugging.ProcessAssertionFailure("OffroadScenario.DoSeedingLogicForPlanet(), type: " + this.TypeData.Type + " could not find a normal-space neighbor for first planet in scenario list");
                            break;
                        }
                        OtherObject wormhole = Planet.GetWormholeToPlanet(targetPlanet);
                        if (wormhole == null)
                        {
                            ZenmevelDebugging.ProcessAssertionFailure("OffroadScenario.DoSeedingLogicForPlanet(), type: " + this.TypeData.Type + " could not find a wormhole on the first planet to normal space");
                            break;
                        }
                        // Anchor angle between the wormhole and 0,0. As in the previous case, only
                        // its direction matters.
                        FInt galaxyCenterInwards = Mat.AngleBetweenPointsDegrees(wormhole.LocationCenter, ZenmevelPoint.ZeroZeroInstance);
                        FInt oppositeAngle = this.SafeAddAngle(galaxyCenterInwards, 180);
                        // Three allied large bases at 60, 180 and 300 degrees from the reversed
                        // anchor, a third of a turn apart. The 180 one lands back on the anchor
                        // angle itself.
                        FInt oppositeAngleToTop = this.SafeAddAngle(oppositeAngle, 60);
                        FInt oppositeAngleToBottom = this.SafeAddAngle(oppositeAngle, 180);
                        FInt oppositeAngleToRight = this.SafeAddAngle(oppositeAngle, 300);

                        // The two opposing large bases face each other across 0,0, at 90 and 270
                        // degrees.
                        FInt oppositeAngleToLeft = this.SafeAddAngle(oppositeAngle, 90);
                        FInt oppositeAngleToRight2 = this.SafeAddAngle(oppositeAngle, 270);

                        // Allied large bases are only 3000 from 0,0, while the two opposing ones
                        // are 40000 out.
                        ZenmevelPoint humanMinerLargeLoc = Mat.GetPointFromCircleCenter(ZenmevelPoint.ZeroZeroInstance, 3000, oppositeAngleToTop);
                        ZenmevelPoint zenithRefugeeLargeLoc = Mat.GetPointFromCircleCenter(ZenmevelPoint.ZeroZeroInstance, 3000, oppositeAngleToBottom);
                        ZenmevelPoint graySpireLargeLoc = Mat.GetPointFromCircleCenter(ZenmevelPoint.ZeroZeroInstance, 3000, oppositeAngleToRight);

                        ZenmevelPoint humanMarauderLargeLoc = Mat.GetPointFromCircleCenter(ZenmevelPoint.ZeroZeroInstance, 40000, oppositeAngleToLeft);

                        ZenmevelPoint neinzulAstridLargeLoc = Mat.GetPointFromCircleCenter(ZenmevelPoint.ZeroZeroInstance, 40000, oppositeAngleToRight2);

                        // An allied extra small base goes 6000 further out along its own line.
                        // Opposing small bases sit 9000 from their large base, with one more at
                        // 16000 on the side facing 0,0.
                        FInt distFromLargeStatBase = 6000;
                        FInt distFromSmallStatBase = 9000;
                        FInt distFromSmallStatBaseBetweenGroups = 16000;
                        // Opposing flank bases sit at 130 and 230 degrees, which is 180 plus or
                        // minus this value, from their large base's angle.
                        int suppressAngle = 50;
                        ZenmevelPoint newLoc;
                        //miners
                        {
                            ZenmevelPoint largeStartBaseLoc = humanMinerLargeLoc;
                            FInt largeStartBaseAngle = oppositeAngleToTop;
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, largeStartBaseLoc, ForegroundObjectType.HumanMinerStarbaseLarge, 1);
                            // The allied small base is added only when the count of unsuccessfully
                            // completed HumanMinersVsHumanMarauders scenarios is zero or less.
                            // With the large base 3000 out, it lands 9000 from 0,0.
                            if (OffroadScenarioLogic.Instance.GetNumberOfScenariosOfTypeCompletedUnsuccessfully(OffroadScenarioType.HumanMinersVsHumanMarauders) <= 0)
                            {
                                newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, largeStartBaseAngle);
                                this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.HumanMinerStarbaseSmall, 1);
                            }
                        }

                        //zenith
                        {
                            ZenmevelPoint largeStartBaseLoc = zenithRefugeeLargeLoc;
                            FInt largeStartBaseAngle = oppositeAngleToBottom;
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, largeStartBaseLoc, ForegroundObjectType.ZenithRefugeeStarbaseLarge, 1);
                            // The refugee small base is keyed to
                            // ZenithRefugeesVsNeinzulAstridsVsDarkSpire.
                            if (OffroadScenarioLogic.Instance.GetNumberOfScenariosOfTypeCompletedUnsuccessfully(OffroadScenarioType.ZenithRefugeesVsNeinzulAstridsVsDarkSpire) <= 0)
                            {
                                newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, largeStartBaseAngle);
                                this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.ZenithRefugeeStarbaseSmall, 1);
                            }
                        }

                        //gray spire
                        {
                            ZenmevelPoint largeStartBaseLoc = graySpireLargeLoc;
                            FInt largeStartBaseAngle = oppositeAngleToRight;
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, largeStartBaseLoc, ForegroundObjectType.GraySpireStarbaseLarge, 1);
                            // The gray spire small base is keyed to GraySpireArcade.
                            if (OffroadScenarioLogic.Instance.GetNumberOfScenariosOfTypeCompletedUnsuccessfully(OffroadScenarioType.GraySpireArcade) <= 0)
                            {
                                newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, largeStartBaseAngle);
                                this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.GraySpireStarbaseSmall, 1);
                            }
                        }

                        //marauder - far
                        {
                            ZenmevelPoint largeStartBaseLoc = humanMarauderLargeLoc;
                            FInt largeStartBaseAngle = oppositeAngleToLeft;

                            //this is bigger, so needs a bunch of small bases
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, largeStartBaseLoc, ForegroundObjectType.HumanMarauderStarbaseLarge, 1);


                            // Marauder small bases sit 9000 out at 130 degrees here, then at 180
                            // and 230 below, all on the side facing 0,0. These three are placed in
                            // every run of this case.
                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromSmallStatBase, this.SafeAddAngle(largeStartBaseAngle, 180 - suppressAngle));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.HumanMarauderStarbaseSmall, 1);
                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromSmallStatBase, this.SafeAddAngle(largeStartBaseAngle, 180));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.HumanMarauderStarbaseSmall, 1);

                            // This test uses the successfully completed count instead. A fourth
                            // base 16000 toward 0,0 appears only while no miners-versus-marauders
                            // scenario has succeeded. From a large base 40000 out, it lands 24000
                            // from 0,0.
                            if (OffroadScenarioLogic.Instance.GetNumberOfScenariosOfTypeCompletedSuccessfully(OffroadScenarioType.HumanMinersVsHumanMarauders) <= 0)
                            {
                                newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromSmallStatBaseBetweenGroups, this.SafeAddAngle(largeStartBaseAngle, 180));
                                this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.HumanMarauderStarbaseSmall, 1);
                            }

                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromSmallStatBase, this.SafeAddAngle(largeStartBaseAngle, 180 + suppressAngle));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.HumanMarauderStarbaseSmall, 1);
                        }

                        //neinzul - far
                        {
                            ZenmevelPoint largeStartBaseLoc = neinzulAstridLargeLoc;
                            FInt largeStartBaseAngle = oppositeAngleToRight2;

                            //this is bigger, so needs a bunch of small bases
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, largeStartBaseLoc, ForegroundObjectType.NeinzulAstridEnemyToAllStarbaseLarge, 1);


                            // Same 9000 fan for the Neinzul group, using the enemy-to-all starbase
                            // types.
                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromSmallStatBase, this.SafeAddAngle(largeStartBaseAngle, 180 - suppressAngle));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.NeinzulAstridEnemyToAllStarbaseSmall, 1);
                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromSmallStatBase, this.SafeAddAngle(largeStartBaseAngle, 180));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.NeinzulAstridEnemyToAllStarbaseSmall, 1);

                            // The extra Neinzul base appears only while no
                            // ZenithRefugeesVsNeinzulAstridsVsDarkSpire scenario has been
                            // completed successfully.
                            if (OffroadScenarioLogic.Instance.GetNumberOfScenariosOfTypeCompletedSuccessfully(OffroadScenarioType.ZenithRefugeesVsNeinzulAstridsVsDarkSpire) <= 0)
                            {
                                newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromSmallStatBaseBetweenGroups, this.SafeAddAngle(largeStartBaseAngle, 180));
                                this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.NeinzulAstridEnemyToAllStarbaseSmall, 1);
                            }

                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromSmallStatBase, this.SafeAddAngle(largeStartBaseAngle, 180 + suppressAngle));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.NeinzulAstridEnemyToAllStarbaseSmall, 1);
                        }
                    }
                }
                break;
            case OffroadScenarioType.BrawlRoyale:
                {
                    if (indexOfPlanetInInvolvedPlanets == 0)
                    {
                        // Same lookup. A failure skips all nine groups.
                        Planet targetPlanet = this.GetNormalSpaceNeighborToPlanet(Planet);
                        if (targetPlanet == null)
                        {
                            // Reported and abandoned as in the other cases.
                            ZenmevelDebugging.ProcessAssertionFailure("OffroadScenario.DoSeedingLogicForPlanet(), type: " + this.TypeData.Type + " could not find a normal-space neighbor for first planet in scenario list");
                            break;
                        }
                        OtherObject wormhole = Planet.GetWormholeToPlanet(targetPlanet);
                        if (wormhole == null)
                        {
                            ZenmevelDebugging.ProcessAssertionFailure("OffroadScenario.DoSeedingLogicForPlanet(), type: " + this.TypeData.Type + " could not find a wormhole on the first planet to normal space");
                            break;
                        }
                        // Despite its name, this is computed exactly like the anchor angle in the
                        // other cases.
                        FInt toWormholeAngle = Mat.AngleBetweenPointsDegrees(wormhole.LocationCenter, ZenmevelPoint.ZeroZeroInstance);
                        FInt oppositeAngle = this.SafeAddAngle(toWormholeAngle, 180);
                        // Five outer groups at 30, 102, 174, 246 and 318 degrees from the reversed
                        // anchor, evenly 72 degrees apart.
                        FInt oppositeAngleToTopRight = this.SafeAddAngle(oppositeAngle, 30);
                        FInt oppositeAngleToRight = this.SafeAddAngle(oppositeAngle, 102);
                        FInt oppositeAngleToBottom = this.SafeAddAngle(oppositeAngle, 174);
                        FInt oppositeAngleToLeft = this.SafeAddAngle(oppositeAngle, 246);
                        FInt oppositeAngleToTopLeft = this.SafeAddAngle(oppositeAngle, 318);

                        // Four inner groups at 60, 150, 240 and 330 degrees, evenly 90 degrees
                        // apart.
                        FInt baseToBaseAngle1 = this.SafeAddAngle(oppositeAngle, 60);
                        FInt baseToBaseAngle2 = this.SafeAddAngle(oppositeAngle, 150);
                        FInt baseToBaseAngle3 = this.SafeAddAngle(oppositeAngle, 240);
                        FInt baseToBaseAngle4 = this.SafeAddAngle(oppositeAngle, 330);

                        // Outer large bases are 48000 from 0,0, and inner ones only 4000.
                        int equiDistA = 48000;
                        int equiDistB = 4000;
                        ZenmevelPoint minerLargeLoc = Mat.GetPointFromCircleCenter(ZenmevelPoint.ZeroZeroInstance, equiDistA, oppositeAngleToTopRight);
                        ZenmevelPoint resistanceLargeLoc = Mat.GetPointFromCircleCenter(ZenmevelPoint.ZeroZeroInstance, equiDistA, oppositeAngleToRight);
                        ZenmevelPoint zenithRefugeeLargeLoc = Mat.GetPointFromCircleCenter(ZenmevelPoint.ZeroZeroInstance, equiDistA, oppositeAngleToBottom);
                        ZenmevelPoint mournerLargeLoc = Mat.GetPointFromCircleCenter(ZenmevelPoint.ZeroZeroInstance, equiDistA, oppositeAngleToLeft);
                        ZenmevelPoint graySpireLargeLoc = Mat.GetPointFromCircleCenter(ZenmevelPoint.ZeroZeroInstance, equiDistA, oppositeAngleToTopLeft);

                        ZenmevelPoint marauderLargeLoc = Mat.GetPointFromCircleCenter(ZenmevelPoint.ZeroZeroInstance, equiDistB, baseToBaseAngle1);
                        ZenmevelPoint architectLargeLoc = Mat.GetPointFromCircleCenter(ZenmevelPoint.ZeroZeroInstance, equiDistB, baseToBaseAngle2);
                        ZenmevelPoint neinzulAstridLargeLoc = Mat.GetPointFromCircleCenter(ZenmevelPoint.ZeroZeroInstance, equiDistB, baseToBaseAngle3);
                        ZenmevelPoint spireLargeLoc = Mat.GetPointFromCircleCenter(ZenmevelPoint.ZeroZeroInstance, equiDistB, baseToBaseAngle4);

                        // Every small base in this case is 8000 from its large base.
                        FInt distFromLargeStatBase = 8000;
                        // Outer groups flank back toward 0,0 at 180 plus or minus 35 degrees.
                        // Inner groups fan around their own angle at plus or minus 20 and 40
                        // degrees.
                        int suppressAngle = 35;
                        int suppressAngleSplinter = 20;
                        ZenmevelPoint newLoc;
                        //miners
                        {
                            ZenmevelPoint largeStartBaseLoc = minerLargeLoc;
                            FInt largeStartBaseAngle = oppositeAngleToTopRight;
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, largeStartBaseLoc, ForegroundObjectType.HumanMinerStarbaseLarge, 1);
                            // The 145 degree flank is placed in every run. The 215 degree flank
                            // follows after the conditional base.
                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, 180 - suppressAngle));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.HumanMinerStarbaseSmall, 1);
                            // The middle outer base is added when the faction's splinter strength
                            // modifier, looked up with this scenario's GameSecondStarted, is
                            // positive. An outer group therefore has two or three small bases.
                            if (OffroadScenarioLogic.Instance.GetSplinterFactionStrengthModifierFromPreviousScenarioConclusions(SplinterFactionType.HumanMiner, this.GameSecondStarted) > 0)
                            {
                                newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, 180));
                                this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.HumanMinerStarbaseSmall, 1);
                            }
                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, 180 + suppressAngle));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.HumanMinerStarbaseSmall, 1);
                        }
                        //resistance
                        {
                            ZenmevelPoint largeStartBaseLoc = resistanceLargeLoc;
                            FInt largeStartBaseAngle = oppositeAngleToRight;
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, largeStartBaseLoc, ForegroundObjectType.HumanResistanceStarbaseLarge, 1);
                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, 180 - suppressAngle));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.HumanResistanceStarbaseSmall, 1);
                            // Resistance middle base, keyed to
                            // SplinterFactionType.HumanResistance.
                            if (OffroadScenarioLogic.Instance.GetSplinterFactionStrengthModifierFromPreviousScenarioConclusions(SplinterFactionType.HumanResistance, this.GameSecondStarted) > 0)
                            {
                                newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, 180));
                                this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.HumanResistanceStarbaseSmall, 1);
                            }
                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, 180 + suppressAngle));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.HumanResistanceStarbaseSmall, 1);
                        }
                        //zenith
                        {
                            ZenmevelPoint largeStartBaseLoc = zenithRefugeeLargeLoc;
                            FInt largeStartBaseAngle = oppositeAngleToBottom;
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, largeStartBaseLoc, ForegroundObjectType.ZenithRefugeeStarbaseLarge, 1);
                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, 180 - suppressAngle));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.ZenithRefugeeStarbaseSmall, 1);
                            // Refugee middle base, keyed to SplinterFactionType.ZenithRefugee.
                            if (OffroadScenarioLogic.Instance.GetSplinterFactionStrengthModifierFromPreviousScenarioConclusions(SplinterFactionType.ZenithRefugee, this.GameSecondStarted) > 0)
                            {
                                newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, 180));
                                this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.ZenithRefugeeStarbaseSmall, 1);
                            }
                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, 180 + suppressAngle));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.ZenithRefugeeStarbaseSmall, 1);
                        }
                        //mourner
                        {
                            ZenmevelPoint largeStartBaseLoc = mournerLargeLoc;
                            FInt largeStartBaseAngle = oppositeAngleToLeft;
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, largeStartBaseLoc, ForegroundObjectType.NeinzulMournerStarbaseLarge, 1);
                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, 180 - suppressAngle));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.NeinzulMournerStarbaseSmall, 1);
                            // Mourner middle base, keyed to SplinterFactionType.NeinzulMourner.
                            if (OffroadScenarioLogic.Instance.GetSplinterFactionStrengthModifierFromPreviousScenarioConclusions(SplinterFactionType.NeinzulMourner, this.GameSecondStarted) > 0)
                            {
                                newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, 180));
                                this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.NeinzulMournerStarbaseSmall, 1);
                            }
                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, 180 + suppressAngle));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.NeinzulMournerStarbaseSmall, 1);
                        }
                        //gray spire
                        {
                            ZenmevelPoint largeStartBaseLoc = graySpireLargeLoc;
                            FInt largeStartBaseAngle = oppositeAngleToTopLeft;
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, largeStartBaseLoc, ForegroundObjectType.GraySpireStarbaseLarge, 1);
                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, 180 - suppressAngle));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.GraySpireStarbaseSmall, 1);
                            // Gray spire middle base, keyed to SplinterFactionType.GraySpire.
                            if (OffroadScenarioLogic.Instance.GetSplinterFactionStrengthModifierFromPreviousScenarioConclusions(SplinterFactionType.GraySpire, this.GameSecondStarted) > 0)
                            {
                                newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, 180));
                                this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.GraySpireStarbaseSmall, 1);
                            }
                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, 180 + suppressAngle));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.GraySpireStarbaseSmall, 1);
                        }
                        //marauder
                        {
                            ZenmevelPoint largeStartBaseLoc = marauderLargeLoc;
                            FInt largeStartBaseAngle = baseToBaseAngle1;
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, largeStartBaseLoc, ForegroundObjectType.HumanMarauderStarbaseLarge, 1);

                            // For inner groups the conditional base is the plus 20 one. The minus
                            // 20, plus 40 and minus 40 bases are always placed, giving three or
                            // four small bases.
                            if (OffroadScenarioLogic.Instance.GetSplinterFactionStrengthModifierFromPreviousScenarioConclusions(SplinterFactionType.HumanMarauder, this.GameSecondStarted) > 0)
                            {
                                // Inner large bases lie along their own angle from 0,0. These
                                // offsets spread the small bases around the outward direction.
                                newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, suppressAngleSplinter));
                                this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.HumanMarauderStarbaseSmall, 1);
                            }
                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, -suppressAngleSplinter));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.HumanMarauderStarbaseSmall, 1);

                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, suppressAngleSplinter * 2));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.HumanMarauderStarbaseSmall, 1);
                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, -suppressAngleSplinter * 2));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.HumanMarauderStarbaseSmall, 1);
                        }
                        //architect
                        {
                            ZenmevelPoint largeStartBaseLoc = architectLargeLoc;
                            FInt largeStartBaseAngle = baseToBaseAngle2;
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, largeStartBaseLoc, ForegroundObjectType.ZenithArchitectStarbaseLarge, 1);

                            // Architect plus 20 base, keyed to
                            // SplinterFactionType.ZenithArchitect.
                            if (OffroadScenarioLogic.Instance.GetSplinterFactionStrengthModifierFromPreviousScenarioConclusions(SplinterFactionType.ZenithArchitect, this.GameSecondStarted) > 0)
                            {
                                newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, suppressAngleSplinter));
                                this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.ZenithArchitectStarbaseSmall, 1);
                            }
                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, -suppressAngleSplinter));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.ZenithArchitectStarbaseSmall, 1);

                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, suppressAngleSplinter * 2));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.ZenithArchitectStarbaseSmall, 1);
                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, -suppressAngleSplinter * 2));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.ZenithArchitectStarbaseSmall, 1);
                        }
                        //neinzul
                        {
                            ZenmevelPoint largeStartBaseLoc = neinzulAstridLargeLoc;
                            FInt largeStartBaseAngle = baseToBaseAngle3;
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, largeStartBaseLoc, ForegroundObjectType.NeinzulAstridEnemyToAllStarbaseLarge, 1);

                            // Neinzul plus 20 base, keyed to SplinterFactionType.NeinzulAstrid.
                            if (OffroadScenarioLogic.Instance.GetSplinterFactionStrengthModifierFromPreviousScenarioConclusions(SplinterFactionType.NeinzulAstrid, this.GameSecondStarted) > 0)
                            {
                                newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, suppressAngleSplinter));
                                this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.NeinzulAstridEnemyToAllStarbaseSmall, 1);
                            }
                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, -suppressAngleSplinter));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.NeinzulAstridEnemyToAllStarbaseSmall, 1);

                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, suppressAngleSplinter * 2));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.NeinzulAstridEnemyToAllStarbaseSmall, 1);
                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, -suppressAngleSplinter * 2));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.NeinzulAstridEnemyToAllStarbaseSmall, 1);
                        }
                        //dark spire
                        {
                            ZenmevelPoint largeStartBaseLoc = spireLargeLoc;
                            FInt largeStartBaseAngle = baseToBaseAngle4;
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, largeStartBaseLoc, ForegroundObjectType.DarkSpireStarbaseLarge, 1);

                            // Dark spire plus 20 base, keyed to SplinterFactionType.DarkSpire.
                            if (OffroadScenarioLogic.Instance.GetSplinterFactionStrengthModifierFromPreviousScenarioConclusions(SplinterFactionType.DarkSpire, this.GameSecondStarted) > 0)
                            {
                                newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, suppressAngleSplinter));
                                this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.DarkSpireStarbaseSmall, 1);
                            }
                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, -suppressAngleSplinter));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.DarkSpireStarbaseSmall, 1);

                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, suppressAngleSplinter * 2));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.DarkSpireStarbaseSmall, 1);
                            newLoc = Mat.GetPointFromCircleCenter(largeStartBaseLoc, distFromLargeStatBase, this.SafeAddAngle(largeStartBaseAngle, -suppressAngleSplinter * 2));
                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(Planet, newLoc, ForegroundObjectType.DarkSpireStarbaseSmall, 1);
                        }
                    }
                }
                break;
        }
	}
}
