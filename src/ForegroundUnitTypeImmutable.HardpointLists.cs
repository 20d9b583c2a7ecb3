public partial class ForegroundUnitTypeImmutable
{
    /// <summary>
    /// Builds the hero's level-1 hardpoint choices as a flat list of module types, grouped by
    /// weapon family in the order the blocks run. Each family adds its base and II entries
    /// unconditionally, then III, IV and V once ShipMark reaches 2, 3 and 4. Any mark below 2,
    /// including zero or negative, yields the same two tiers as mark 1, and any mark above 4
    /// matches mark 4. With all four flags false only Needler, Laser and MLRS appear, so mark 1
    /// gives 6 entries and mark 4 gives 15.
    /// </summary>
    public static System.Collections.Generic.List<ForegroundObjectType> GetListOfLevel1HardpointModulesForHero(int ShipMark, bool IncludeHumanStuff, bool IncludeZenithStuff, bool IncludeNeinzulStuff, bool IncludeSpireStuff)
    {
        // A new list is built on every call, so the caller can add, remove or reorder entries
        // without affecting what later calls return.
        System.Collections.Generic.List<ForegroundObjectType> list = new System.Collections.Generic.List<ForegroundObjectType>();
        list.Add(ForegroundObjectType.HeroNeedlerModule);
        list.Add(ForegroundObjectType.HeroNeedlerModuleII);
        // The tier thresholds are cumulative: at mark 3 both the III and IV checks pass, giving
        // four Needler entries. Every later family uses the same three checks.
        if (ShipMark >= 2) list.Add(ForegroundObjectType.HeroNeedlerModuleIII);
        if (ShipMark >= 3) list.Add(ForegroundObjectType.HeroNeedlerModuleIV);
        if (ShipMark >= 4) list.Add(ForegroundObjectType.HeroNeedlerModuleV);

        list.Add(ForegroundObjectType.HeroLaserModule);
        list.Add(ForegroundObjectType.HeroLaserModuleII);
        if (ShipMark >= 2) list.Add(ForegroundObjectType.HeroLaserModuleIII);
        if (ShipMark >= 3) list.Add(ForegroundObjectType.HeroLaserModuleIV);
        if (ShipMark >= 4) list.Add(ForegroundObjectType.HeroLaserModuleV);

        list.Add(ForegroundObjectType.HeroMLRSModule);
        list.Add(ForegroundObjectType.HeroMLRSModuleII);
        if (ShipMark >= 2) list.Add(ForegroundObjectType.HeroMLRSModuleIII);
        if (ShipMark >= 3) list.Add(ForegroundObjectType.HeroMLRSModuleIV);
        if (ShipMark >= 4) list.Add(ForegroundObjectType.HeroMLRSModuleV);

        // Each gated family is included when any one of its listed flags is set. The flags are
        // independent, so several may be true at once, yet each block still runs only once and no
        // type is added twice. For mark 2 with only IncludeHumanStuff, the three ungated families
        // give 9 entries. Flak, Paralyzer, Nanosubverter, Doom Accelerator and Rail Cannon then
        // pass their checks for 15 more, 24 in all.
        if (IncludeHumanStuff || IncludeZenithStuff)
        {
            list.Add(ForegroundObjectType.HeroFlakModule);
            list.Add(ForegroundObjectType.HeroFlakModuleII);
            if (ShipMark >= 2) list.Add(ForegroundObjectType.HeroFlakModuleIII);
            if (ShipMark >= 3) list.Add(ForegroundObjectType.HeroFlakModuleIV);
            if (ShipMark >= 4) list.Add(ForegroundObjectType.HeroFlakModuleV);
        }

        // Acid Jet needs Zenith or Neinzul, so a Human-only or Spire-only call leaves it out.
        if (IncludeZenithStuff || IncludeNeinzulStuff)
        {
            list.Add(ForegroundObjectType.HeroAcidJetModule);
            list.Add(ForegroundObjectType.HeroAcidJetModuleII);
            if (ShipMark >= 2) list.Add(ForegroundObjectType.HeroAcidJetModuleIII);
            if (ShipMark >= 3) list.Add(ForegroundObjectType.HeroAcidJetModuleIV);
            if (ShipMark >= 4) list.Add(ForegroundObjectType.HeroAcidJetModuleV);
        }

        // Impulse Reaction and the Polarizer block below share the same Zenith-or-Spire test but
        // are separate blocks, so changing the gate on one does not change the other.
        if (IncludeZenithStuff || IncludeSpireStuff)
        {
            list.Add(ForegroundObjectType.HeroImpulseReactionModule);
            list.Add(ForegroundObjectType.HeroImpulseReactionModuleII);
            if (ShipMark >= 2) list.Add(ForegroundObjectType.HeroImpulseReactionModuleIII);
            if (ShipMark >= 3) list.Add(ForegroundObjectType.HeroImpulseReactionModuleIV);
            if (ShipMark >= 4) list.Add(ForegroundObjectType.HeroImpulseReactionModuleV);
        }

        if (IncludeZenithStuff || IncludeSpireStuff)
        {
            list.Add(ForegroundObjectType.HeroPolarizerModule);
            list.Add(ForegroundObjectType.HeroPolarizerModuleII);
            if (ShipMark >= 2) list.Add(ForegroundObjectType.HeroPolarizerModuleIII);
            if (ShipMark >= 3) list.Add(ForegroundObjectType.HeroPolarizerModuleIV);
            if (ShipMark >= 4) list.Add(ForegroundObjectType.HeroPolarizerModuleV);
        }

        if (IncludeZenithStuff || IncludeHumanStuff)
        {
            list.Add(ForegroundObjectType.HeroParalyzerModule);
            list.Add(ForegroundObjectType.HeroParalyzerModuleII);
            if (ShipMark >= 2) list.Add(ForegroundObjectType.HeroParalyzerModuleIII);
            if (ShipMark >= 3) list.Add(ForegroundObjectType.HeroParalyzerModuleIV);
            if (ShipMark >= 4) list.Add(ForegroundObjectType.HeroParalyzerModuleV);
        }

        if (IncludeNeinzulStuff || IncludeHumanStuff)
        {
            list.Add(ForegroundObjectType.HeroNanosubverterModule);
            list.Add(ForegroundObjectType.HeroNanosubverterModuleII);
            if (ShipMark >= 2) list.Add(ForegroundObjectType.HeroNanosubverterModuleIII);
            if (ShipMark >= 3) list.Add(ForegroundObjectType.HeroNanosubverterModuleIV);
            if (ShipMark >= 4) list.Add(ForegroundObjectType.HeroNanosubverterModuleV);
        }

        // Insanity Inducer is the only level-1 hero family gated on a single flag; it appears only
        // with IncludeNeinzulStuff.
        if (IncludeNeinzulStuff)
        {
            list.Add(ForegroundObjectType.HeroInsanityInducerModule);
            list.Add(ForegroundObjectType.HeroInsanityInducerModuleII);
            if (ShipMark >= 2) list.Add(ForegroundObjectType.HeroInsanityInducerModuleIII);
            if (ShipMark >= 3) list.Add(ForegroundObjectType.HeroInsanityInducerModuleIV);
            if (ShipMark >= 4) list.Add(ForegroundObjectType.HeroInsanityInducerModuleV);
        }

        if (IncludeNeinzulStuff || IncludeHumanStuff)
        {
            list.Add(ForegroundObjectType.HeroDoomAcceleratorModule);
            list.Add(ForegroundObjectType.HeroDoomAcceleratorModuleII);
            if (ShipMark >= 2) list.Add(ForegroundObjectType.HeroDoomAcceleratorModuleIII);
            if (ShipMark >= 3) list.Add(ForegroundObjectType.HeroDoomAcceleratorModuleIV);
            if (ShipMark >= 4) list.Add(ForegroundObjectType.HeroDoomAcceleratorModuleV);
        }

        if (IncludeNeinzulStuff || IncludeSpireStuff)
        {
            list.Add(ForegroundObjectType.HeroTranslocatorModule);
            list.Add(ForegroundObjectType.HeroTranslocatorModuleII);
            if (ShipMark >= 2) list.Add(ForegroundObjectType.HeroTranslocatorModuleIII);
            if (ShipMark >= 3) list.Add(ForegroundObjectType.HeroTranslocatorModuleIV);
            if (ShipMark >= 4) list.Add(ForegroundObjectType.HeroTranslocatorModuleV);
        }

        // With every flag true, all thirteen families pass, so mark 4 yields 65 entries.
        if (IncludeSpireStuff || IncludeHumanStuff)
        {
            list.Add(ForegroundObjectType.HeroRailCannonModule);
            list.Add(ForegroundObjectType.HeroRailCannonModuleII);
            if (ShipMark >= 2) list.Add(ForegroundObjectType.HeroRailCannonModuleIII);
            if (ShipMark >= 3) list.Add(ForegroundObjectType.HeroRailCannonModuleIV);
            if (ShipMark >= 4) list.Add(ForegroundObjectType.HeroRailCannonModuleV);
        }

        // Position in the list follows block order, not tier: all Needler tiers come before any
        // Laser tier.
        return list;
    }

    /// <summary>
    /// Builds the hero's level-2 hardpoint choices with the same tier rule as the level-1 list:
    /// base and II always, then III, IV and V at marks 2, 3 and 4. Shield is the only family with
    /// no flag gate, so with all flags false mark 1 returns just two entries. For a Spire-only call
    /// at mark 1, Shield, Photon Lance, Rail Cluster and Plasma Siege Cannon pass, giving 8
    /// entries.
    /// </summary>
    public static System.Collections.Generic.List<ForegroundObjectType> GetListOfLevel2HardpointModulesForHero(int ShipMark, bool IncludeHumanStuff, bool IncludeZenithStuff, bool IncludeNeinzulStuff, bool IncludeSpireStuff)
    {
        System.Collections.Generic.List<ForegroundObjectType> list = new System.Collections.Generic.List<ForegroundObjectType>();
        list.Add(ForegroundObjectType.HeroShieldModule);
        list.Add(ForegroundObjectType.HeroShieldModuleII);
        if (ShipMark >= 2) list.Add(ForegroundObjectType.HeroShieldModuleIII);
        if (ShipMark >= 3) list.Add(ForegroundObjectType.HeroShieldModuleIV);
        if (ShipMark >= 4) list.Add(ForegroundObjectType.HeroShieldModuleV);

        // Missile passes for any flag except Spire alone, so a Spire-only hero gets no missile
        // choice at this level.
        if (IncludeHumanStuff || IncludeNeinzulStuff || IncludeZenithStuff)
        {
            list.Add(ForegroundObjectType.HeroMissileModule);
            list.Add(ForegroundObjectType.HeroMissileModuleII);
            if (ShipMark >= 2) list.Add(ForegroundObjectType.HeroMissileModuleIII);
            if (ShipMark >= 3) list.Add(ForegroundObjectType.HeroMissileModuleIV);
            if (ShipMark >= 4) list.Add(ForegroundObjectType.HeroMissileModuleV);
        }

        // Heavy Beam requires IncludeHumanStuff; no other flag opens it.
        if (IncludeHumanStuff)
        {
            list.Add(ForegroundObjectType.HeroHeavyBeamModule);
            list.Add(ForegroundObjectType.HeroHeavyBeamModuleII);
            if (ShipMark >= 2) list.Add(ForegroundObjectType.HeroHeavyBeamModuleIII);
            if (ShipMark >= 3) list.Add(ForegroundObjectType.HeroHeavyBeamModuleIV);
            if (ShipMark >= 4) list.Add(ForegroundObjectType.HeroHeavyBeamModuleV);
        }

        // One test gates all three bay families together, so they are either all present or all
        // absent. At mark 2 with the test passing they add nine entries, in the order Bomber,
        // Slicer, then Interceptor.
        if (IncludeHumanStuff || IncludeNeinzulStuff || IncludeZenithStuff)
        {
            list.Add(ForegroundObjectType.HeroBomberBayModule);
            list.Add(ForegroundObjectType.HeroBomberBayModuleII);
            if (ShipMark >= 2) list.Add(ForegroundObjectType.HeroBomberBayModuleIII);
            if (ShipMark >= 3) list.Add(ForegroundObjectType.HeroBomberBayModuleIV);
            if (ShipMark >= 4) list.Add(ForegroundObjectType.HeroBomberBayModuleV);

            list.Add(ForegroundObjectType.HeroSlicerBayModule);
            list.Add(ForegroundObjectType.HeroSlicerBayModuleII);
            if (ShipMark >= 2) list.Add(ForegroundObjectType.HeroSlicerBayModuleIII);
            if (ShipMark >= 3) list.Add(ForegroundObjectType.HeroSlicerBayModuleIV);
            if (ShipMark >= 4) list.Add(ForegroundObjectType.HeroSlicerBayModuleV);

            list.Add(ForegroundObjectType.HeroInterceptorBayModule);
            list.Add(ForegroundObjectType.HeroInterceptorBayModuleII);
            if (ShipMark >= 2) list.Add(ForegroundObjectType.HeroInterceptorBayModuleIII);
            if (ShipMark >= 3) list.Add(ForegroundObjectType.HeroInterceptorBayModuleIV);
            if (ShipMark >= 4) list.Add(ForegroundObjectType.HeroInterceptorBayModuleV);
        }

        // Heat Beam appears only with IncludeZenithStuff.
        if (IncludeZenithStuff)
        {
            list.Add(ForegroundObjectType.HeroHeatBeamModule);
            list.Add(ForegroundObjectType.HeroHeatBeamModuleII);
            if (ShipMark >= 2) list.Add(ForegroundObjectType.HeroHeatBeamModuleIII);
            if (ShipMark >= 3) list.Add(ForegroundObjectType.HeroHeatBeamModuleIV);
            if (ShipMark >= 4) list.Add(ForegroundObjectType.HeroHeatBeamModuleV);
        }

        if (IncludeSpireStuff)
        {
            list.Add(ForegroundObjectType.HeroPhotonLanceModule);
            list.Add(ForegroundObjectType.HeroPhotonLanceModuleII);
            if (ShipMark >= 2) list.Add(ForegroundObjectType.HeroPhotonLanceModuleIII);
            if (ShipMark >= 3) list.Add(ForegroundObjectType.HeroPhotonLanceModuleIV);
            if (ShipMark >= 4) list.Add(ForegroundObjectType.HeroPhotonLanceModuleV);
        }

        // Rail Cluster opens for Spire or Zenith. A Zenith-only call therefore gets it alongside
        // Heat Beam, while Photon Lance and Plasma Siege Cannon stay out.
        if (IncludeSpireStuff || IncludeZenithStuff)
        {
            list.Add(ForegroundObjectType.HeroRailClusterModule);
            list.Add(ForegroundObjectType.HeroRailClusterModuleII);
            if (ShipMark >= 2) list.Add(ForegroundObjectType.HeroRailClusterModuleIII);
            if (ShipMark >= 3) list.Add(ForegroundObjectType.HeroRailClusterModuleIV);
            if (ShipMark >= 4) list.Add(ForegroundObjectType.HeroRailClusterModuleV);
        }

        if (IncludeSpireStuff)
        {
            list.Add(ForegroundObjectType.HeroPlasmaSiegeCannonModule);
            list.Add(ForegroundObjectType.HeroPlasmaSiegeCannonModuleII);
            if (ShipMark >= 2) list.Add(ForegroundObjectType.HeroPlasmaSiegeCannonModuleIII);
            if (ShipMark >= 3) list.Add(ForegroundObjectType.HeroPlasmaSiegeCannonModuleIV);
            if (ShipMark >= 4) list.Add(ForegroundObjectType.HeroPlasmaSiegeCannonModuleV);
        }

        // With every flag true all ten families pass, so mark 4 returns 50 entries.
        return list;
    }

    /// <summary>
    /// Builds the corvette's level-1 choices from two fixed families, Laser then Rail Cannon, with
    /// no faction flags. The tier rule matches the hero lists, so mark 1 gives 4 entries, mark 2
    /// gives 6 and mark 4 gives 10.
    /// </summary>
    public static System.Collections.Generic.List<ForegroundObjectType> GetListOfLevel1HardpointModulesForCorvette(int ShipMark)
    {
        System.Collections.Generic.List<ForegroundObjectType> list = new System.Collections.Generic.List<ForegroundObjectType>();
        list.Add(ForegroundObjectType.CorvetteLaserModule);
        list.Add(ForegroundObjectType.CorvetteLaserModuleII);
        if (ShipMark >= 2) list.Add(ForegroundObjectType.CorvetteLaserModuleIII);
        if (ShipMark >= 3) list.Add(ForegroundObjectType.CorvetteLaserModuleIV);
        if (ShipMark >= 4) list.Add(ForegroundObjectType.CorvetteLaserModuleV);

        list.Add(ForegroundObjectType.CorvetteRailCannonModule);
        list.Add(ForegroundObjectType.CorvetteRailCannonModuleII);
        if (ShipMark >= 2) list.Add(ForegroundObjectType.CorvetteRailCannonModuleIII);
        if (ShipMark >= 3) list.Add(ForegroundObjectType.CorvetteRailCannonModuleIV);
        if (ShipMark >= 4) list.Add(ForegroundObjectType.CorvetteRailCannonModuleV);

        return list;
    }

    /// <summary>
    /// Builds the corvette's level-2 choices from three fixed families, Shield, Heavy Beam and
    /// Plasma Siege Cannon, each tiered by ShipMark as in the hero lists. Mark 1 gives 6 entries
    /// and mark 4 gives 15.
    /// </summary>
    public static System.Collections.Generic.List<ForegroundObjectType> GetListOfLevel2HardpointModulesForCorvette(int ShipMark)
    {
        System.Collections.Generic.List<ForegroundObjectType> list = new System.Collections.Generic.List<ForegroundObjectType>();
        list.Add(ForegroundObjectType.CorvetteShieldModule);
        list.Add(ForegroundObjectType.CorvetteShieldModuleII);
        if (ShipMark >= 2) list.Add(ForegroundObjectType.CorvetteShieldModuleIII);
        if (ShipMark >= 3) list.Add(ForegroundObjectType.CorvetteShieldModuleIV);
        if (ShipMark >= 4) list.Add(ForegroundObjectType.CorvetteShieldModuleV);

        list.Add(ForegroundObjectType.CorvetteHeavyBeamModule);
        list.Add(ForegroundObjectType.CorvetteHeavyBeamModuleII);
        if (ShipMark >= 2) list.Add(ForegroundObjectType.CorvetteHeavyBeamModuleIII);
        if (ShipMark >= 3) list.Add(ForegroundObjectType.CorvetteHeavyBeamModuleIV);
        if (ShipMark >= 4) list.Add(ForegroundObjectType.CorvetteHeavyBeamModuleV);

        list.Add(ForegroundObjectType.CorvettePlasmaSiegeCannonModule);
        list.Add(ForegroundObjectType.CorvettePlasmaSiegeCannonModuleII);
        if (ShipMark >= 2) list.Add(ForegroundObjectType.CorvettePlasmaSiegeCannonModuleIII);
        if (ShipMark >= 3) list.Add(ForegroundObjectType.CorvettePlasmaSiegeCannonModuleIV);
        if (ShipMark >= 4) list.Add(ForegroundObjectType.CorvettePlasmaSiegeCannonModuleV);

        return list;
    }

    /// <summary>
    /// Builds the fortress level-1 choices. Unlike the hero and corvette lists, each family adds
    /// exactly three entries, base, II and III, with no mark checks in the body, so the count
    /// depends only on the flags. With all flags false the three ungated families give 9 entries.
    /// With all flags true, eleven more families pass and the list holds 42.
    /// </summary>
    public static System.Collections.Generic.List<ForegroundObjectType> GetListOfLevel1HardpointOptionsForFortress(int ShipMark, bool IncludeHumanStuff, bool IncludeZenithStuff, bool IncludeNeinzulStuff, bool IncludeSpireStuff)
    {
        System.Collections.Generic.List<ForegroundObjectType> list = new System.Collections.Generic.List<ForegroundObjectType>();
        list.Add(ForegroundObjectType.FortressNeedlerModule);
        list.Add(ForegroundObjectType.FortressNeedlerModuleII);
        list.Add(ForegroundObjectType.FortressNeedlerModuleIII);

        list.Add(ForegroundObjectType.FortressLaserModule);
        list.Add(ForegroundObjectType.FortressLaserModuleII);
        list.Add(ForegroundObjectType.FortressLaserModuleIII);

        list.Add(ForegroundObjectType.FortressMLRSModule);
        list.Add(ForegroundObjectType.FortressMLRSModuleII);
        list.Add(ForegroundObjectType.FortressMLRSModuleIII);

        // Missile sits in the fortress level-1 list, while the hero list puts it at level 2. Its
        // gate here admits Human, Zenith or Neinzul, the same set as the hero's missile gate.
        if (IncludeHumanStuff || IncludeZenithStuff || IncludeNeinzulStuff)
        {
            list.Add(ForegroundObjectType.FortressMissileModule);
            list.Add(ForegroundObjectType.FortressMissileModuleII);
            list.Add(ForegroundObjectType.FortressMissileModuleIII);
        }

        // Flak through Rail Cannon use the same flag pairs as the matching hero level-1 families.
        // The two methods are independent code, so a gate changed in one stays as it was in the
        // other unless both are edited.
        if (IncludeHumanStuff || IncludeZenithStuff)
        {
            list.Add(ForegroundObjectType.FortressFlakModule);
            list.Add(ForegroundObjectType.FortressFlakModuleII);
            list.Add(ForegroundObjectType.FortressFlakModuleIII);
        }

        if (IncludeZenithStuff || IncludeNeinzulStuff)
        {
            list.Add(ForegroundObjectType.FortressAcidJetModule);
            list.Add(ForegroundObjectType.FortressAcidJetModuleII);
            list.Add(ForegroundObjectType.FortressAcidJetModuleIII);
        }

        if (IncludeZenithStuff || IncludeSpireStuff)
        {
            list.Add(ForegroundObjectType.FortressImpulseReactionModule);
            list.Add(ForegroundObjectType.FortressImpulseReactionModuleII);
            list.Add(ForegroundObjectType.FortressImpulseReactionModuleIII);
        }

        if (IncludeZenithStuff || IncludeSpireStuff)
        {
            list.Add(ForegroundObjectType.FortressPolarizerModule);
            list.Add(ForegroundObjectType.FortressPolarizerModuleII);
            list.Add(ForegroundObjectType.FortressPolarizerModuleIII);
        }

        if (IncludeZenithStuff || IncludeHumanStuff)
        {
            list.Add(ForegroundObjectType.FortressParalyzerModule);
            list.Add(ForegroundObjectType.FortressParalyzerModuleII);
            list.Add(ForegroundObjectType.FortressParalyzerModuleIII);
        }

        if (IncludeNeinzulStuff || IncludeHumanStuff)
        {
            list.Add(ForegroundObjectType.FortressNanosubverterModule);
            list.Add(ForegroundObjectType.FortressNanosubverterModuleII);
            list.Add(ForegroundObjectType.FortressNanosubverterModuleIII);
        }

        // Insanity Inducer again needs IncludeNeinzulStuff alone.
        if (IncludeNeinzulStuff)
        {
            list.Add(ForegroundObjectType.FortressInsanityInducerModule);
            list.Add(ForegroundObjectType.FortressInsanityInducerModuleII);
            list.Add(ForegroundObjectType.FortressInsanityInducerModuleIII);
        }

        if (IncludeNeinzulStuff || IncludeHumanStuff)
        {
            list.Add(ForegroundObjectType.FortressDoomAcceleratorModule);
            list.Add(ForegroundObjectType.FortressDoomAcceleratorModuleII);
            list.Add(ForegroundObjectType.FortressDoomAcceleratorModuleIII);
        }

        if (IncludeNeinzulStuff || IncludeSpireStuff)
        {
            list.Add(ForegroundObjectType.FortressTranslocatorModule);
            list.Add(ForegroundObjectType.FortressTranslocatorModuleII);
            list.Add(ForegroundObjectType.FortressTranslocatorModuleIII);
        }

        if (IncludeSpireStuff || IncludeHumanStuff)
        {
            list.Add(ForegroundObjectType.FortressRailCannonModule);
            list.Add(ForegroundObjectType.FortressRailCannonModuleII);
            list.Add(ForegroundObjectType.FortressRailCannonModuleIII);
        }

        // Three entries per family means the list length is always a multiple of three, from 9 up
        // to 42.
        return list;
    }

    /// <summary>
    /// Builds the fortress level-2 choices with the same fixed three tiers per family. Shield alone
    /// is ungated, so with all flags false the list holds 3 entries; with all flags true, nine
    /// families give 27. Unlike the hero's level-2 list, no missile family appears here.
    /// </summary>
    public static System.Collections.Generic.List<ForegroundObjectType> GetListOfLevel2HardpointOptionsForFortress(int ShipMark, bool IncludeHumanStuff, bool IncludeZenithStuff, bool IncludeNeinzulStuff, bool IncludeSpireStuff)
    {
        System.Collections.Generic.List<ForegroundObjectType> list = new System.Collections.Generic.List<ForegroundObjectType>();
        list.Add(ForegroundObjectType.FortressShieldModule);
        list.Add(ForegroundObjectType.FortressShieldModuleII);
        list.Add(ForegroundObjectType.FortressShieldModuleIII);

        // Heavy Beam is Human-only, as in the hero level-2 list.
        if (IncludeHumanStuff)
        {
            list.Add(ForegroundObjectType.FortressHeavyBeamModule);
            list.Add(ForegroundObjectType.FortressHeavyBeamModuleII);
            list.Add(ForegroundObjectType.FortressHeavyBeamModuleIII);
        }

        // Bomber, Slicer and Interceptor bays share one gate, so a Spire-only fortress gets none
        // of them. Such a call ends with Shield, Photon Lance, Rail Cluster and Plasma Siege
        // Cannon, 12 entries in all.
        if (IncludeHumanStuff || IncludeNeinzulStuff || IncludeZenithStuff)
        {
            list.Add(ForegroundObjectType.FortressBomberBayModule);
            list.Add(ForegroundObjectType.FortressBomberBayModuleII);
            list.Add(ForegroundObjectType.FortressBomberBayModuleIII);

            list.Add(ForegroundObjectType.FortressSlicerBayModule);
            list.Add(ForegroundObjectType.FortressSlicerBayModuleII);
            list.Add(ForegroundObjectType.FortressSlicerBayModuleIII);

            list.Add(ForegroundObjectType.FortressInterceptorBayModule);
            list.Add(ForegroundObjectType.FortressInterceptorBayModuleII);
            list.Add(ForegroundObjectType.FortressInterceptorBayModuleIII);
        }

        if (IncludeZenithStuff)
        {
            list.Add(ForegroundObjectType.FortressHeatBeamModule);
            list.Add(ForegroundObjectType.FortressHeatBeamModuleII);
            list.Add(ForegroundObjectType.FortressHeatBeamModuleIII);
        }

        if (IncludeSpireStuff)
        {
            list.Add(ForegroundObjectType.FortressPhotonLanceModule);
            list.Add(ForegroundObjectType.FortressPhotonLanceModuleII);
            list.Add(ForegroundObjectType.FortressPhotonLanceModuleIII);
        }

        // Rail Cluster is the only fortress level-2 family that either Spire or Zenith can open.
        if (IncludeSpireStuff || IncludeZenithStuff)
        {
            list.Add(ForegroundObjectType.FortressRailClusterModule);
            list.Add(ForegroundObjectType.FortressRailClusterModuleII);
            list.Add(ForegroundObjectType.FortressRailClusterModuleIII);
        }

        if (IncludeSpireStuff)
        {
            list.Add(ForegroundObjectType.FortressPlasmaSiegeCannonModule);
            list.Add(ForegroundObjectType.FortressPlasmaSiegeCannonModuleII);
            list.Add(ForegroundObjectType.FortressPlasmaSiegeCannonModuleIII);
        }

        return list;
    }

    /// <summary>
    /// Returns a fixed list of five protector modules in a set order, with no mark or faction
    /// input; a new list is returned on each call.
    /// </summary>
    public static System.Collections.Generic.List<ForegroundObjectType> GetListOfModulesForProtectorStarship()
    {
        System.Collections.Generic.List<ForegroundObjectType> list = new System.Collections.Generic.List<ForegroundObjectType>();
        list.Add(ForegroundObjectType.ProtectorForcefieldModule);
        list.Add(ForegroundObjectType.ProtectorCounterMissileModule);
        list.Add(ForegroundObjectType.ProtectorCounterLaserModule);
        list.Add(ForegroundObjectType.ProtectorCounterShellModule);
        list.Add(ForegroundObjectType.ProtectorCounterEnergyShotModule);

        return list;
    }
}
