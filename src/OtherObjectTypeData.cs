/*
 * Builds the per-type settings record for non-unit foreground objects: shots, explosions, shields,
 * junk, rocks, the energy capsule and wormholes. The constructor switches on a
 * ForegroundObjectType to set radius, speed, flags, sound names and a shot label, and calls
 * InitializeAnimator to attach an animator. It then derives Radius2X and the Needs* flags from
 * whatever that case set. InitializeAnimator reuses or creates the animator cached in
 * ForegroundObject.TypeAnimators for the type, except for nine shield and explosion types, which
 * keep a private template. GetAnimatorForUse returns the shared animator for cached types and a
 * fresh copy of the template for the others.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// There is one instance per type. A constructor case overrides only the fields it needs, so any
/// field a case does not touch keeps the value given in its declaration below.
/// </summary>
public class OtherObjectTypeData
{
    /// <summary>
    /// Sound names for this type. Shot cases give one name, or two for the missiles, the double and
    /// Hitman lasers and the bomb and grenade types. It stays null for None, junk, rocks, the
    /// energy capsule, the wormholes and every explosion except ExplosionGrenade and the two
    /// lightning balls, so callers must handle null.
    /// </summary>
    public string[] ShotSounds;
    /// <summary>
    /// The constructor assigns this before its switch, because InitializeAnimator reads this field
    /// to decide on caching and to index ForegroundObject.TypeAnimators.
    /// </summary>
    public ForegroundObjectType Type = ForegroundObjectType.None;
    /// <summary>
    /// Only junk, rocks, the energy capsule and the three wormhole types switch this to Normal.
    /// Every shot, shield and explosion keeps Additive.
    /// </summary>
    public ShaderType Shader = ShaderType.Additive;
    /// <summary>
    /// Set by InitializeAnimator. It stays null for None and for the group of types that break
    /// without setting anything. For cached types it is the same object as
    /// ForegroundObject.TypeAnimators at this type. For the nine uncached shield and explosion
    /// types it is a template that GetAnimatorForUse copies.
    /// </summary>
    public ForegroundObjectAnimator BaseAnimator = null;
    /// <summary>
    /// Set only by Wormhole, WormholeActive and WormholeOffroad. At the end of the constructor it
    /// turns on NeedsWormholeData, which in turn turns on NeedsMobileData.
    /// </summary>
    public bool IsWormhole = false;
    /// <summary>
    /// Set by ExplosionShieldBlock, Shield and every Explosion case, including the lightning balls.
    /// It is one of the inputs ORed into NeedsMobileData.
    /// </summary>
    public bool IsExplosion = false;
    /// <summary>
    /// Set by every Shot case, including those that leave Radius and MoveSpeed at zero. It turns on
    /// NeedsShotData and, through that, NeedsMobileData.
    /// </summary>
    public bool IsShot = false;
    /// <summary>
    /// Only EnergyCapsule sets this.
    /// </summary>
    public bool IsResource = false;
    /// <summary>
    /// Set only for ShotMissile, ShotArmorPiercingMissle, ShotArmorPiercingMissleFast and
    /// ShotMLRSMissile.
    /// </summary>
    public bool CanAcquireNewTargetIfFirstGoesAway = false;
    /// <summary>
    /// Nonzero only for shots, ranging from 48 (grenades) to 414 (ShotFastLazer). Any value above
    /// zero is enough on its own to make NeedsMobileData true.
    /// </summary>
    public int MoveSpeed = 0;
    /// <summary>
    /// Set by ExplosionGrenade and both lightning balls, which all keep MoveSpeed at 0. It is ORed
    /// separately into NeedsMobileData.
    /// </summary>
    public bool MovesNonSim = false;
    /// <summary>
    /// True for every shot case that also sets a MoveSpeed. ShotBlades, ShotFusionCutter, ShotRam,
    /// ShotBeamWeapon and ShotRailgun leave it false.
    /// </summary>
    public bool RemovedAtDestination = false;
    /// <summary>
    /// Stays Mat.Zero except for the three wormhole types, which all set the same value built with
    /// FInt.FromParts.
    /// </summary>
    public FInt OtherRotationSpeed = Mat.Zero;
    /// <summary>
    /// Set for ExplosionShieldBlock, Shield and the seven multi-frame explosions. The two lightning
    /// balls do not set it and use StartingRemainingSecondsNonSim instead.
    /// </summary>
    public bool DiesWithAnimatorNonSim = false;
    /// <summary>
    /// No case in this constructor sets it, so it leaves here as false.
    /// </summary>
    public bool DiesWithFadingOutNonSim = false;
    /// <summary>
    /// 0.4 seconds for ExplosionLightningBall and ExplosionTazerLightningBall, and 0 for every
    /// other type.
    /// </summary>
    public float StartingRemainingSecondsNonSim = 0;
    /// <summary>
    /// This is 0 for None, the types that break without setting anything, and the five shots that
    /// set no radius, such as ShotRailgun. Every Junk and Rock case sets a nonzero value.
    /// </summary>
    public int Radius = 0;
    /// <summary>
    /// Filled in only at the end of the constructor as Radius + Radius. For example, a radius of 64
    /// gives 128, and a radius of 0 gives 0.
    /// </summary>
    public int Radius2X = 0;
    /// <summary>
    /// Label text taken from Language. It stays empty for junk, rocks, wormholes, the capsule and
    /// the explosions, except ExplosionGrenade and the lightning balls.
    /// </summary>
    public string ShotType = "";
    /// <summary>
    /// InitializeAnimator resets this to true on every call and then clears it for the nine
    /// uncached types. Types that never call InitializeAnimator keep true, so GetAnimatorForUse
    /// returns their BaseAnimator, which is null.
    /// </summary>
    public bool UsesTypeAnimator = true;
    /// <summary>
    /// Derived at the end of the constructor. It is true when the type is a resource, explosion,
    /// wormhole or shot, moves at a speed above zero, or has MovesNonSim set. For example, a Junk
    /// type has none of these, so it stays false.
    /// </summary>
    public bool NeedsMobileData = false;
    /// <summary>
    /// Derived from IsShot at the end of the constructor.
    /// </summary>
    public bool NeedsShotData = false;
    /// <summary>
    /// Derived from IsWormhole at the end of the constructor.
    /// </summary>
    public bool NeedsWormholeData = false;
    /// <summary>
    /// Indexed by the ForegroundObjectType value. The length, ForegroundObjectType.Length, must stay larger than
    /// the highest enum value that gets stored here.
    /// </summary>
    public static OtherObjectTypeData[] List = new OtherObjectTypeData[(int)ForegroundObjectType.Length];
    /// <summary>
    /// Stores the type, lets the switch fill in the fields and the animator, then derives the
    /// dependent fields in a fixed order. Types listed near the end of the switch, and any value
    /// the switch does not handle, throw instead of producing a record.
    /// </summary>
    public OtherObjectTypeData(ForegroundObjectType Type)
    {
        this.Type = Type;
        // Each group of cases calls InitializeAnimator before setting anything on BaseAnimator,
        // because that call is what assigns it.
        switch(Type)
        {
            // None builds no animator and sets nothing, so it ends with Radius2X 0 and every
            // Needs* flag false.
            case ForegroundObjectType.None:
                break;
            // Shot cases follow one pattern: a "Shots/..." animator with frame count and skip
            // count of zero, a radius, a speed, removal at the destination, IsShot, sound names
            // and a label. The cases below differ only in these values.
            case ForegroundObjectType.ShotBasic:
                InitializeAnimator("Shots/Basic", 0, 0);
                Radius = 32;
                MoveSpeed = 117;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotBasic" };
                ShotType = Language.ShotShell;
                break;
            case ForegroundObjectType.ShotDouble:
                InitializeAnimator("Shots/Double", 0, 0);
                Radius = 32;
                MoveSpeed = 141;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotDouble" };
                ShotType = Language.ShotShell;
                break;
            case ForegroundObjectType.ShotStar:
                InitializeAnimator("Shots/Star", 0, 0);
                Radius = 32;
                MoveSpeed = 135;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotStar" };
                ShotType = Language.ShotShell;
                break;
            case ForegroundObjectType.ShotShotgun:
                // Uses the same image, radius and speed as ShotStar. Only the sound name differs.
                InitializeAnimator("Shots/Star", 0, 0);
                Radius = 32;
                MoveSpeed = 135;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotShotgunIKP" };
                ShotType = Language.ShotShell;
                break;
            // Ion shots use radius 64 and speed 356, and they get the ShotIonBeam label rather
            // than ShotShell.
            case ForegroundObjectType.ShotIon:
                InitializeAnimator("Shots/Ion", 0, 0);
                Radius = 64;
                MoveSpeed = 356;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotIon" };
                ShotType = Language.ShotIonBeam;
                break;
            case ForegroundObjectType.ShotMassDriver:
                InitializeAnimator("Shots/MassDriver", 0, 0);
                Radius = 64;
                MoveSpeed = 208;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotMassDriver" };
                ShotType = Language.ShotMassDriver;
                break;
            case ForegroundObjectType.ShotEnergyWave:
                InitializeAnimator("Shots/EnergyWave", 0, 0);
                Radius = 64;
                MoveSpeed = 178;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotEnergyWave" };
                ShotType = Language.ShotEnergyWave;
                break;
            case ForegroundObjectType.ShotFlameWave:
                InitializeAnimator("Shots/FlameWave", 0, 0);
                Radius = 64;
                MoveSpeed = 178;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotFlameWave" };
                ShotType = Language.ShotFlameWave;
                break;
            case ForegroundObjectType.ShotArtillery:
                InitializeAnimator("Shots/Artillery", 0, 0);
                Radius = 64;
                MoveSpeed = 178;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotArtillery" };
                ShotType = Language.ShotArtillery;
                break;
            case ForegroundObjectType.ShotAcid:
                InitializeAnimator("Shots/Acid", 0, 0);
                Radius = 64;
                MoveSpeed = 88;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotAcid" };
                ShotType = Language.ShotAcid;
                break;
            case ForegroundObjectType.ShotImpulseReactive:
                InitializeAnimator("Shots/ImpulseReactive", 0, 0);
                Radius = 32;
                MoveSpeed = 72;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotImpulseReactive" };
                ShotType = Language.ShotImpulseReactive;
                break;
            // All seven implosion tiers share the "Shots/ImpulseReactive" image, radius 32, speed
            // 130 and the ShotImpulseReactive sound. The nested switch then picks only the label.
            case ForegroundObjectType.ShotImplosionQuarterOfAPercent:
            case ForegroundObjectType.ShotImplosionHalfOfAPercent:
            case ForegroundObjectType.ShotImplosionOnePercent:
            case ForegroundObjectType.ShotImplosionTwoPercent:
            case ForegroundObjectType.ShotImplosionThreePercent:
            case ForegroundObjectType.ShotImplosionFourPercent:
            case ForegroundObjectType.ShotImplosionFivePercent:
                InitializeAnimator("Shots/ImpulseReactive", 0, 0);
                Radius = 32;
                MoveSpeed = 130;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotImpulseReactive" };
                // This switch covers each of the seven outer cases, so ShotType is always assigned
                // for an implosion tier.
                switch(Type)
                {
                    case ForegroundObjectType.ShotImplosionQuarterOfAPercent:
                        ShotType = Language.ShotImplosionQuarterOfAPercent;
                        break;
                    case ForegroundObjectType.ShotImplosionHalfOfAPercent:
                        ShotType = Language.ShotImplosionHalfOfAPercent;
                        break;
                    case ForegroundObjectType.ShotImplosionOnePercent:
                        ShotType = Language.ShotImplosionOnePercent;
                        break;
                    case ForegroundObjectType.ShotImplosionTwoPercent:
                        ShotType = Language.ShotImplosionTwoPercent;
                        break;
                    case ForegroundObjectType.ShotImplosionThreePercent:
                        // Unlike the other tiers, this label is looked up through
                        // Language.Current.GetValue with a key string rather than read from a
                        // Language member.
                        ShotType = Language.Current.GetValue("ShotImplosionThreePercent");
                        break;
                    case ForegroundObjectType.ShotImplosionFourPercent:
                        ShotType = Language.ShotImplosionFourPercent;
                        break;
                    case ForegroundObjectType.ShotImplosionFivePercent:
                        // Like the three-percent tier, this one reads its label by key through
                        // Language.Current.GetValue.
                        ShotType = Language.Current.GetValue("ShotImplosionFivePercent");
                        break;
                }
                break;
            case ForegroundObjectType.ShotTiny:
                InitializeAnimator("Shots/Tiny", 0, 0);
                Radius = 32;
                MoveSpeed = 108;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotTiny" };
                ShotType = Language.ShotShell;
                break;
            case ForegroundObjectType.ShotTinyRapid:
                InitializeAnimator("Shots/TinyRapid", 0, 0);
                Radius = 32;
                MoveSpeed = 129;
                RemovedAtDestination = true;
                IsShot = true;
                // ShotSounds is assigned only if it is still null. In a newly constructed instance
                // nothing has set it yet, so the assignment takes place.
                if (ShotSounds == null) ShotSounds = new string[] { "ShotTinyRapid" };
                ShotType = Language.ShotShell;
                break;
            // Missiles are the slow shots (54 to 120) that set CanAcquireNewTargetIfFirstGoesAway,
            // and each has a pair of alternative sound names.
            case ForegroundObjectType.ShotMissile:
                InitializeAnimator("Shots/Missile", 0, 0);
                Radius = 32;
                MoveSpeed = 54;
                CanAcquireNewTargetIfFirstGoesAway = true;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotMissile3", "ShotMissile3A" };
                ShotType = Language.ShotMissile;
                break;
            case ForegroundObjectType.ShotArmorPiercingMissle:
                InitializeAnimator("Shots/ArmorPiercingMissile", 0, 0);
                Radius = 32;
                MoveSpeed = 58;
                CanAcquireNewTargetIfFirstGoesAway = true;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotMissile2", "ShotMissile2A" };
                ShotType = Language.ShotMissile;
                break;
            // This differs from ShotArmorPiercingMissle only in MoveSpeed, which is 120 instead of
            // 58.
            case ForegroundObjectType.ShotArmorPiercingMissleFast:
                InitializeAnimator("Shots/ArmorPiercingMissile", 0, 0);
                Radius = 32;
                MoveSpeed = 120;
                CanAcquireNewTargetIfFirstGoesAway = true;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotMissile2", "ShotMissile2A" };
                ShotType = Language.ShotMissile;
                break;
            case ForegroundObjectType.ShotMLRSMissile:
                InitializeAnimator("Shots/MLRSMissile", 0, 0);
                Radius = 32;
                MoveSpeed = 64;
                CanAcquireNewTargetIfFirstGoesAway = true;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotMissile", "ShotMissileA" };
                ShotType = Language.ShotMissile;
                break;
            case ForegroundObjectType.ShotBasicLazer:
                InitializeAnimator("Shots/BasicLazer", 0, 0);
                Radius = 32;
                MoveSpeed = 324;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotBasicLazer" };
                ShotType = Language.ShotLaser;
                break;
            case ForegroundObjectType.ShotDoubleLazer:
                InitializeAnimator("Shots/DoubleLazer", 0, 0);
                Radius = 32;
                MoveSpeed = 324;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotDoubleLazer", "ShotDoubleLazer2" };
                ShotType = Language.ShotLaser;
                break;
            // The five Hitman colours share every value with ShotDoubleLazer except the image. The
            // nested switch chooses the image per colour.
            case ForegroundObjectType.ShotHitmanNLaserDoubleRed:
            case ForegroundObjectType.ShotHitmanNLaserDoubleOrange:
            case ForegroundObjectType.ShotHitmanNLaserDoubleGreen:
            case ForegroundObjectType.ShotHitmanNLaserDoubleBlue:
            case ForegroundObjectType.ShotHitmanNLaserDoublePurple:
                // Every outer Hitman case has a branch here, so InitializeAnimator is always
                // called before the shared settings below.
                switch (Type)
                {
                    case ForegroundObjectType.ShotHitmanNLaserDoubleRed:
                        InitializeAnimator("Shots/HitmanNLaserDoubleRed", 0, 0);
                        break;
                    case ForegroundObjectType.ShotHitmanNLaserDoubleOrange:
                        InitializeAnimator("Shots/HitmanNLaserDoubleOrange", 0, 0);
                        break;
                    case ForegroundObjectType.ShotHitmanNLaserDoubleGreen:
                        InitializeAnimator("Shots/HitmanNLaserDoubleGreen", 0, 0);
                        break;
                    case ForegroundObjectType.ShotHitmanNLaserDoubleBlue:
                        InitializeAnimator("Shots/HitmanNLaserDoubleBlue", 0, 0);
                        break;
                    case ForegroundObjectType.ShotHitmanNLaserDoublePurple:
                        InitializeAnimator("Shots/HitmanNLaserDoublePurple", 0, 0);
                        break;
                }
                Radius = 32;
                MoveSpeed = 324;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotDoubleLazer", "ShotDoubleLazer2" };
                ShotType = Language.ShotLaser;
                break;
            // This uses the ShotBasicLazer sound but has the highest shot speed in this class,
            // 414.
            case ForegroundObjectType.ShotFastLazer:
                InitializeAnimator("Shots/FastLazer", 0, 0);
                Radius = 32;
                MoveSpeed = 414;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotBasicLazer" };
                ShotType = Language.ShotLaser;
                break;
            case ForegroundObjectType.ShotElectric:
                InitializeAnimator("Shots/Electric", 0, 0);
                Radius = 32;
                MoveSpeed = 196;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotElectric" };
                ShotType = Language.ShotMinElec;
                break;
            // The two lightning types share every value. The four-argument overload with an empty
            // far-zoom name forwards the same values as the three-argument overload would.
            case ForegroundObjectType.ShotLightning:
            case ForegroundObjectType.ShotTranslocationLightning:
                InitializeAnimator("Shots/Lightning", "", 0, 0);
                Radius = 64;
                MoveSpeed = 236;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotLightning" };
                ShotType = Language.ShotMinElec;
                break;
            // The plain and halting energy bursts receive identical settings here, so the
            // difference between them is not recorded in this class.
            case ForegroundObjectType.ShotEnergyBurst:
            case ForegroundObjectType.ShotHaltingEnergyBurst:
                InitializeAnimator("Shots/EnergyBurst", 0, 0);
                Radius = 32;
                MoveSpeed = 98;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotElectric" };
                ShotType = Language.ShotEnergyBurst;
                break;
            case ForegroundObjectType.ShotNegativeEnergy:
                InitializeAnimator("Shots/NegativeEnergy", 0, 0);
                Radius = 32;
                MoveSpeed = 118;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotNegativeEnergy" };
                ShotType = Language.ShotDarkMatter;
                break;
            // This uses the "Shots/Paralyzer" image but reuses the ShotNegativeEnergy sound and
            // the ShotFlare label.
            case ForegroundObjectType.ShotParalyzer:
                InitializeAnimator("Shots/Paralyzer", 0, 0);
                Radius = 32;
                MoveSpeed = 118;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotNegativeEnergy" };
                ShotType = Language.ShotFlare;
                break;
            case ForegroundObjectType.ShotFlare:
                InitializeAnimator("Shots/Flare", 0, 0);
                Radius = 32;
                MoveSpeed = 170;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotFlare" };
                ShotType = Language.ShotFlare;
                break;
            case ForegroundObjectType.ShotNegativeEnergyFlare:
                InitializeAnimator("Shots/NegativeEnergyFlare", 0, 0);
                Radius = 32;
                MoveSpeed = 170;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotFlare" };
                ShotType = Language.ShotFlare;
                break;
            case ForegroundObjectType.ShotEnergyBomb:
                InitializeAnimator("Shots/EnergyBomb", 0, 0);
                Radius = 32;
                MoveSpeed = 68;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotBomb", "ShotBomb2" };
                ShotType = Language.ShotEnergyBomb;
                break;
            // Shares the EnergyBomb image and sounds, but moves at 196 instead of 68 and carries
            // its own label.
            case ForegroundObjectType.ShotAntimatterBomb:
                InitializeAnimator("Shots/EnergyBomb", 0, 0);
                Radius = 32;
                MoveSpeed = 196;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotBomb", "ShotBomb2" };
                ShotType = Language.ShotAntimatterBomb;
                break;
            // The five grenade tiers are identical here: radius 32 and speed 48, the slowest shots
            // in this class.
            case ForegroundObjectType.ShotGrenade:
            case ForegroundObjectType.ShotGrenadeII:
            case ForegroundObjectType.ShotGrenadeIII:
            case ForegroundObjectType.ShotGrenadeIV:
            case ForegroundObjectType.ShotGrenadeV:
                InitializeAnimator("Shots/Grenade", 0, 0);
                Radius = 32;
                MoveSpeed = 48;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotBomb", "ShotBomb2" };
                ShotType = Language.ShotEnergyBomb;
                break;
            // Flak grenades share the grenade image and sounds but use a radius of 16 and a speed
            // of 200.
            case ForegroundObjectType.ShotFlakGrenade:
            case ForegroundObjectType.ShotFlakGrenadeII:
            case ForegroundObjectType.ShotFlakGrenadeIII:
            case ForegroundObjectType.ShotFlakGrenadeIV:
            case ForegroundObjectType.ShotFlakGrenadeV:
                InitializeAnimator("Shots/Grenade", 0, 0);
                Radius = 16;
                MoveSpeed = 200;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotBomb", "ShotBomb2" };
                ShotType = Language.ShotEnergyBomb;
                break;
            case ForegroundObjectType.ShotSiegePlasma:
                InitializeAnimator("Shots/EnergyBomb", 0, 0);
                Radius = 32;
                MoveSpeed = 68;
                RemovedAtDestination = true;
                IsShot = true;
                ShotSounds = new string[] { "ShotBomb", "ShotBomb2" };
                ShotType = Language.ShotEnergyBomb;
                break;
            // This case and the next four set no Radius, MoveSpeed or RemovedAtDestination, so
            // those fields stay 0 and false. IsShot still makes NeedsShotData and NeedsMobileData
            // true.
            case ForegroundObjectType.ShotBlades:
                InitializeAnimator("Shots/EnergyBomb", 0, 0);
                IsShot = true;
                ShotSounds = new string[] { "ShotBlades" };
                ShotType = Language.ShotBlades;
                break;
            case ForegroundObjectType.ShotFusionCutter:
                InitializeAnimator("Shots/EnergyBomb", 0, 0);
                IsShot = true;
                ShotSounds = new string[] { "ShotFusionCutter" };
                ShotType = Language.ShotFusionCutter;
                break;
            case ForegroundObjectType.ShotRam:
                InitializeAnimator("Shots/EnergyBomb", 0, 0);
                IsShot = true;
                ShotSounds = new string[] { "ShotBomb", "ShotBomb2" };
                ShotType = Language.ShotRam;
                break;
            case ForegroundObjectType.ShotBeamWeapon:
                InitializeAnimator("Shots/EnergyBomb", 0, 0);
                IsShot = true;
                ShotSounds = new string[] { "ShotElectric" };
                ShotType = Language.ShotBeamWeapon;
                break;
            case ForegroundObjectType.ShotRailgun:
                InitializeAnimator("Shots/EnergyBomb", 0, 0);
                IsShot = true;
                ShotSounds = new string[] { "ShotSniperLazer" };
                ShotType = Language.ShotRailgun;
                break;
            // Shield and its block explosion use a 22-frame "Shield/" animation. They are among
            // the nine types that InitializeAnimator keeps out of the type cache, so each use gets
            // its own copy.
            case ForegroundObjectType.ExplosionShieldBlock:
            case ForegroundObjectType.Shield:
                InitializeAnimator("Shield/", 22, 0);
                Radius = 64;
                MoveSpeed = 0;
                DiesWithAnimatorNonSim = true;
                IsExplosion = true;
                break;
            case ForegroundObjectType.ExplosionLarge:
                // Large explosions pass a SpriteDict value and an image size of 256 through the
                // five-argument overload. This case uses 25 frames, and Large2 and LargeGrenade
                // use 32.
                InitializeAnimator("Explosion/Large/Large", 25, 0, SpriteDict.d1024_1024, 256);
                Radius = 64;
                MoveSpeed = 0;
                DiesWithAnimatorNonSim = true;
                IsExplosion = true;
                break;
            case ForegroundObjectType.ExplosionLarge2:
                InitializeAnimator("Explosion/Large2/Large2", 32, 0, SpriteDict.d1024_1024, 256);
                Radius = 64;
                MoveSpeed = 0;
                DiesWithAnimatorNonSim = true;
                IsExplosion = true;
                break;
            case ForegroundObjectType.ExplosionLargeGreen:
                InitializeAnimator("Explosion/Green/Green", 29, 0, SpriteDict.d1024_1024, 256);
                Radius = 64;
                MoveSpeed = 0;
                DiesWithAnimatorNonSim = true;
                IsExplosion = true;
                break;
            case ForegroundObjectType.ExplosionLargeBlue:
                // The blue explosion uses a different SpriteDict value from the other large
                // explosions and has 15 frames.
                InitializeAnimator("Explosion/Blue/Blue", 15, 0, SpriteDict.d1024, 256);
                Radius = 64;
                MoveSpeed = 0;
                DiesWithAnimatorNonSim = true;
                IsExplosion = true;
                break;
            case ForegroundObjectType.ExplosionSmall:
                // The only small explosion. It has 18 frames, an image size of 128 and a radius of
                // 16.
                InitializeAnimator("Explosion/Small/Small", 18, 0, SpriteDict.d1024, 128);
                Radius = 16;
                MoveSpeed = 0;
                DiesWithAnimatorNonSim = true;
                IsExplosion = true;
                break;
            case ForegroundObjectType.ExplosionLargeGrenade:
                InitializeAnimator("Explosion/GrenadeExplosion/GrenadeExplosion", 32, 0, SpriteDict.d1024_1024, 256);
                Radius = 64;
                MoveSpeed = 0;
                DiesWithAnimatorNonSim = true;
                IsExplosion = true;
                break;
            // This uses the same animation as ExplosionLargeGrenade but with a radius of 256. It
            // is the only multi-frame explosion with MovesNonSim, sounds and a ShotEnergyBomb
            // label. IsShot stays false, so NeedsShotData does not get set.
            case ForegroundObjectType.ExplosionGrenade:
                InitializeAnimator("Explosion/GrenadeExplosion/GrenadeExplosion", 32, 0, SpriteDict.d1024_1024, 256);
                Radius = 256;
                MoveSpeed = 0;
                MovesNonSim = true;
                DiesWithAnimatorNonSim = true;
                IsExplosion = true;
                ShotSounds = new string[] { "ShipExplode" };
                ShotType = Language.ShotEnergyBomb;
                break;
            case ForegroundObjectType.ExplosionLightningBall:
                // The game setting is read once, while this record is built. If a cached animator
                // for this type already exists, it is reused regardless of which path is chosen
                // here, because BaseAnimator is still null at this point.
                if (Game.Instance.GameSettings.ReduceVisualStimulation)
                    InitializeAnimator("Explosion/ReducedVisLightningBall/", 1, 0);
                else
                    InitializeAnimator("Explosion/LightningBall/", 1, 0);
                // The largest radius in this class. With a single frame and no
                // DiesWithAnimatorNonSim, its lifetime comes from StartingRemainingSecondsNonSim
                // instead.
                Radius = 512;
                MoveSpeed = 0;
                MovesNonSim = true;
                StartingRemainingSecondsNonSim = 0.4f;
                IsExplosion = true;
                // The null guard assigns as usual, because ShotSounds has not been set earlier in
                // this constructor.
                if (ShotSounds == null) ShotSounds = new string[] { "ShotLightning" };
                ShotType = Language.ShotMajElec;
                break;
            // This matches ExplosionLightningBall in image choice, radius, timing and label. Only
            // the sound name differs.
            case ForegroundObjectType.ExplosionTazerLightningBall:
                if (Game.Instance.GameSettings.ReduceVisualStimulation)
                    InitializeAnimator("Explosion/ReducedVisLightningBall/", 1, 0);
                else
                    InitializeAnimator("Explosion/LightningBall/", 1, 0);
                Radius = 512;
                MoveSpeed = 0;
                MovesNonSim = true;
                MovesNonSim = true;
                StartingRemainingSecondsNonSim = 0.4f;
                IsExplosion = true;
                if (ShotSounds == null) ShotSounds = new string[] { "ShotIKPTazer" };
                ShotType = Language.ShotMajElec;
                break;
            // All 38 junk types share the same animator settings, speed 0, a minimum draw size and
            // the Normal shader. The nested switch sets only the radius.
            case ForegroundObjectType.Junk1:
            case ForegroundObjectType.Junk2:
            case ForegroundObjectType.Junk3:
            case ForegroundObjectType.Junk4:
            case ForegroundObjectType.Junk5:
            case ForegroundObjectType.Junk6:
            case ForegroundObjectType.Junk7:
            case ForegroundObjectType.Junk8:
            case ForegroundObjectType.Junk9:
            case ForegroundObjectType.Junk10:
            case ForegroundObjectType.Junk11:
            case ForegroundObjectType.Junk12:
            case ForegroundObjectType.Junk13:
            case ForegroundObjectType.Junk14:
            case ForegroundObjectType.Junk15:
            case ForegroundObjectType.Junk16:
            case ForegroundObjectType.Junk17:
            case ForegroundObjectType.Junk18:
            case ForegroundObjectType.Junk19:
            case ForegroundObjectType.Junk20:
            case ForegroundObjectType.Junk21:
            case ForegroundObjectType.Junk22:
            case ForegroundObjectType.Junk23:
            case ForegroundObjectType.Junk24:
            case ForegroundObjectType.Junk25:
            case ForegroundObjectType.Junk26:
            case ForegroundObjectType.Junk27:
            case ForegroundObjectType.Junk28:
            case ForegroundObjectType.Junk29:
            case ForegroundObjectType.Junk30:
            case ForegroundObjectType.Junk31:
            case ForegroundObjectType.Junk32:
            case ForegroundObjectType.Junk33:
            case ForegroundObjectType.Junk34:
            case ForegroundObjectType.Junk35:
            case ForegroundObjectType.Junk36:
            case ForegroundObjectType.Junk37:
            case ForegroundObjectType.Junk38:
                // The image path comes from the enum name by turning "Junk" into "Junk/". For
                // example, Junk12 becomes "Junk/12". Renaming an enum member therefore changes the
                // image path.
                InitializeAnimator(Type.ToString().Replace("Junk", "Junk/"), 0, 0);
                // Each of Junk1 to Junk38 appears in exactly one group: 128 for Junk1, then 64, 32
                // or 16. So no junk type is left with Radius 0.
                switch(Type)
                {
                    case ForegroundObjectType.Junk1:
                        Radius = 128;
                        break;
                    case ForegroundObjectType.Junk3:
                    case ForegroundObjectType.Junk5:
                    case ForegroundObjectType.Junk6:
                    case ForegroundObjectType.Junk11:
                    case ForegroundObjectType.Junk19:
                    case ForegroundObjectType.Junk20:
                    case ForegroundObjectType.Junk21:
                    case ForegroundObjectType.Junk22:
                    case ForegroundObjectType.Junk24:
                    case ForegroundObjectType.Junk26:
                    case ForegroundObjectType.Junk28:
                    case ForegroundObjectType.Junk29:
                        Radius = 64;
                        break;
                    case ForegroundObjectType.Junk4:
                    case ForegroundObjectType.Junk13:
                    case ForegroundObjectType.Junk14:
                    case ForegroundObjectType.Junk23:
                    case ForegroundObjectType.Junk27:
                    case ForegroundObjectType.Junk30:
                    case ForegroundObjectType.Junk31:
                    case ForegroundObjectType.Junk32:
                    case ForegroundObjectType.Junk33:
                    case ForegroundObjectType.Junk34:
                    case ForegroundObjectType.Junk35:
                    case ForegroundObjectType.Junk36:
                        Radius = 32;
                        break;
                    case ForegroundObjectType.Junk2:
                    case ForegroundObjectType.Junk7:
                    case ForegroundObjectType.Junk8:
                    case ForegroundObjectType.Junk9:
                    case ForegroundObjectType.Junk10:
                    case ForegroundObjectType.Junk12:
                    case ForegroundObjectType.Junk15:
                    case ForegroundObjectType.Junk16:
                    case ForegroundObjectType.Junk17:
                    case ForegroundObjectType.Junk18:
                    case ForegroundObjectType.Junk25:
                    case ForegroundObjectType.Junk37:
                    case ForegroundObjectType.Junk38:
                        Radius = 16;
                        break;
                }
                MoveSpeed = 0;
                // Junk uses a type-cached animator, so this setting changes the animator shared by
                // every object of the type, not a private copy.
                if (BaseAnimator != null) BaseAnimator.SkipIfSmallerThan = 8;
                Shader = ShaderType.Normal;
                break;
            // Rocks follow the junk pattern with their own radii, ranging from 64 for Rock8 down
            // to 8 for Rock9 to Rock12.
            case ForegroundObjectType.Rock1:
            case ForegroundObjectType.Rock2:
            case ForegroundObjectType.Rock3:
            case ForegroundObjectType.Rock4:
            case ForegroundObjectType.Rock5:
            case ForegroundObjectType.Rock6:
            case ForegroundObjectType.Rock7:
            case ForegroundObjectType.Rock8:
            case ForegroundObjectType.Rock9:
            case ForegroundObjectType.Rock10:
            case ForegroundObjectType.Rock11:
            case ForegroundObjectType.Rock12:
                // As with junk, the path comes from the enum name. For example, Rock7 becomes
                // "Rock/7".
                InitializeAnimator(Type.ToString().Replace("Rock", "Rock/"), 0, 0);
                switch(Type)
                {
                    case ForegroundObjectType.Rock1:
                        Radius = 32;
                        break;
                    case ForegroundObjectType.Rock2:
                        Radius = 32;
                        break;
                    case ForegroundObjectType.Rock3:
                        Radius = 16;
                        break;
                    case ForegroundObjectType.Rock4:
                        Radius = 16;
                        break;
                    case ForegroundObjectType.Rock5:
                        Radius = 16;
                        break;
                    case ForegroundObjectType.Rock6:
                        Radius = 16;
                        break;
                    case ForegroundObjectType.Rock7:
                        Radius = 16;
                        break;
                    case ForegroundObjectType.Rock8:
                        Radius = 64;
                        break;
                    case ForegroundObjectType.Rock9:
                        Radius = 8;
                        break;
                    case ForegroundObjectType.Rock10:
                        Radius = 8;
                        break;
                    case ForegroundObjectType.Rock11:
                        Radius = 8;
                        break;
                    case ForegroundObjectType.Rock12:
                        Radius = 8;
                        break;
                }
                MoveSpeed = 0;
                if (BaseAnimator != null) BaseAnimator.SkipIfSmallerThan = 8;
                Shader = ShaderType.Normal;
                break;
            // The only resource type. It has a far-zoom icon that does not rotate, 5 frames, a
            // skip count of 6 and a looping animation, and IsResource makes NeedsMobileData true.
            case ForegroundObjectType.EnergyCapsule:
                InitializeAnimator("Resources/EnergyCapsule/", "GalaxyView/EnergyCapsuleIcon", 5, 6, false, Mat.Zero, true);
                Radius = 16;
                MoveSpeed = 0;
                IsResource = true;
                Shader = ShaderType.Normal;
                break;
            // The three wormhole types differ only in their image folder and far-zoom image. Each
            // has a single non-looping frame, a rotating far-zoom image with zero offset and
            // radius 128.
            case ForegroundObjectType.Wormhole:
                InitializeAnimator("Resources/Wormhole/", "GalaxyView/Wormhole", 1, 0, true, Mat.Zero, false);
                Radius = 128;
                MoveSpeed = 0;
                // The same rotation value is set on all three wormhole types.
                OtherRotationSpeed = FInt.FromParts(0, 90);
                IsWormhole = true;
                Shader = ShaderType.Normal;
                break;
            case ForegroundObjectType.WormholeActive:
                InitializeAnimator("Resources/WormholeActive/", "GalaxyView/WormholeActive", 1, 0, true, Mat.Zero, false);
                Radius = 128;
                MoveSpeed = 0;
                OtherRotationSpeed = FInt.FromParts(0, 90);
                IsWormhole = true;
                Shader = ShaderType.Normal;
                break;
            case ForegroundObjectType.WormholeOffroad:
                InitializeAnimator("Resources/WormholeOffroad/", "GalaxyView/WormholeOffroad", 1, 0, true, Mat.Zero, false);
                Radius = 128;
                MoveSpeed = 0;
                OtherRotationSpeed = FInt.FromParts(0, 90);
                IsWormhole = true;
                Shader = ShaderType.Normal;
                break;
            // These types break without calling InitializeAnimator or setting any field. As with
            // None, the record keeps every default, with BaseAnimator null and all Needs* flags
            // false.
            case ForegroundObjectType.UnusedCommandPostOld:
            case ForegroundObjectType.UnusedStealthCommandPostOld:
            case ForegroundObjectType.Unused1:
            case ForegroundObjectType.Unused4:
            case ForegroundObjectType.Unused5:
            case ForegroundObjectType.Unused6:
            case ForegroundObjectType.Unused7:
            case ForegroundObjectType.Unused8:
            case ForegroundObjectType.Unused13:
            case ForegroundObjectType.Unused14:
            case ForegroundObjectType.Unused15:
            case ForegroundObjectType.Unused16:
            case ForegroundObjectType.Unused2:
            case ForegroundObjectType.Unused12:
            case ForegroundObjectType.UnusedCoreCommandStationOld:
            case ForegroundObjectType.UnusedCoreCommandPostOld:
            case ForegroundObjectType.UnusedCoreCommandPostStealthOld:
            case ForegroundObjectType.UnusedPermaMineOld:
            case ForegroundObjectType.UnusedControlNodeAllowTeamControlOfShips:
            case ForegroundObjectType.UnusedControlNodeAutoBuildEngineerI:
            case ForegroundObjectType.UnusedControlNodeAutoBuildEngineerII:
            case ForegroundObjectType.UnusedControlNodeAutoBuildEngineerIII:
            case ForegroundObjectType.UnusedControlNodeAutoFRDMilitary:
            case ForegroundObjectType.UnusedControlNodeAutoFRDEngineers:
            case ForegroundObjectType.UnusedControlNodeFRDLimitedTo80000:
            case ForegroundObjectType.UnusedControlNodeAutoBuildRebuilders:
            case ForegroundObjectType.UnusedControlNodeEngineersDoNotAutoAssistAllies:
            case ForegroundObjectType.UnusedControlNodeEngineersDoNotAutoAssistQueues:
            case ForegroundObjectType.UnusedControlNode_SinglePlanet_AutoBuildEngineerI:
            case ForegroundObjectType.UnusedControlNode_SinglePlanet_AutoBuildEngineerII:
            case ForegroundObjectType.UnusedControlNode_SinglePlanet_AutoBuildEngineerIII:
            case ForegroundObjectType.UnusedControlNode_SinglePlanet_AutoBuildRebuilders:
            case ForegroundObjectType.UnusedControlNodeNoRallyingToAlliedRallyPost:
            case ForegroundObjectType.UnusedControlNodeReclaimedShipsRallyToRallyPost:
            case ForegroundObjectType.UnusedControlNodeMakeFormationOffsetsSticky:
            case ForegroundObjectType.UnusedControlNodeNoEvadeBehaviorOnFriendlyPlanets:
            case ForegroundObjectType.UnusedControlNodeEngineersDoNotAutoAssistLowPowerShips:
            case ForegroundObjectType.UnusedControlNodeEngineersPreferNonMilitary:
            case ForegroundObjectType.UnusedControlNodeDisableAutoManufactoryManagement:
            case ForegroundObjectType.UnusedControlNodeSniperFocusFire:
            case ForegroundObjectType.UnusedControlNodeNonSniperFocusFire:
            case ForegroundObjectType.UnusedControlNodeMRSRepairedShipsStayAtMRS:
            case ForegroundObjectType.DeprecatedDoNotUse_EnergyReactor:
            case ForegroundObjectType.DeprecatedDoNotUse_EnergyReactorII:
            case ForegroundObjectType.DeprecatedDoNotUse_EnergyReactorIII:
            case ForegroundObjectType.DeprecatedDoNotUse_EnergyReactorRemains:
            case ForegroundObjectType.DeprecatedDoNotUse_EnergyReactorIIRemains:
            case ForegroundObjectType.DeprecatedDoNotUse_EnergyReactorIIIRemains:
            case ForegroundObjectType.DeprecatedDoNotRemove_CrystalDeposit:
            case ForegroundObjectType.DeprecatedDoNotRemove_CrystalHarvester:
            case ForegroundObjectType.DeprecatedDoNotRemove_CrystalHarvesterII:
            case ForegroundObjectType.DeprecatedDoNotRemove_CrystalHarvesterIII:
            case ForegroundObjectType.DeprecatedDoNotRemove_CrystalManufactory:
            case ForegroundObjectType.DeprecatedDoNotRemove_MetalManufactory:
                break;
            // Unit and structure types are not handled here. Constructing a record for any of
            // them, or for any value the switch does not list, throws an exception naming the
            // type.
            case ForegroundObjectType.Fighter:
            case ForegroundObjectType.Sensor:
            case ForegroundObjectType.Raider:
            case ForegroundObjectType.LightStarship:
            case ForegroundObjectType.ScienceLab:
            case ForegroundObjectType.SpaceDock:
            case ForegroundObjectType.Turret:
            case ForegroundObjectType.ScoutDrone:
            case ForegroundObjectType.MissileShip:
            case ForegroundObjectType.SpaceTank:
            case ForegroundObjectType.StarshipConstructor:
            case ForegroundObjectType.Parasite:
            case ForegroundObjectType.LazerGatling:
            case ForegroundObjectType.CoreBattleCruiser:
            case ForegroundObjectType.CoreLeech:
            case ForegroundObjectType.CoreDrone:
            case ForegroundObjectType.OrbitalCommandStation:
            case ForegroundObjectType.SniperTurret:
            case ForegroundObjectType.Cruiser:
            case ForegroundObjectType.ArmoredScout:
            case ForegroundObjectType.AdvancedResearchStation:
            case ForegroundObjectType.Bomber:
            case ForegroundObjectType.BomberIII:
            case ForegroundObjectType.FortressII:
            case ForegroundObjectType.Sniper:
            case ForegroundObjectType.ZenithStarship:
            case ForegroundObjectType.ColonyShip:
            case ForegroundObjectType.RaidStarship:
            case ForegroundObjectType.Flagship:
            case ForegroundObjectType.CounterSpy:
            case ForegroundObjectType.MetalHarvester:
            case ForegroundObjectType.MissileTurret:
            case ForegroundObjectType.IonCannonII:
            case ForegroundObjectType.RaiderIII:
            case ForegroundObjectType.TractorBeamTurret:
            case ForegroundObjectType.ForceFieldGenerator:
            case ForegroundObjectType.RaiderII:
            case ForegroundObjectType.SniperII:
            case ForegroundObjectType.LazerGatlingII:
            case ForegroundObjectType.LazerGatlingIII:
            case ForegroundObjectType.SpaceTankII:
            case ForegroundObjectType.SpaceTankIII:
            case ForegroundObjectType.ParasiteII:
            case ForegroundObjectType.ScoutStarship:
            case ForegroundObjectType.FighterII:
            case ForegroundObjectType.FighterIII:
            case ForegroundObjectType.MobileForceFieldGenerator:
            case ForegroundObjectType.OrbitalCommandStationHome:
            case ForegroundObjectType.SpireStarship:
            case ForegroundObjectType.Mine:
            case ForegroundObjectType.MobileBuilder:
            case ForegroundObjectType.EngineerDrone:
            case ForegroundObjectType.WarpGate:
            case ForegroundObjectType.ArmorShip:
            case ForegroundObjectType.ArmorShipII:
            case ForegroundObjectType.ArmorShipIII:
            case ForegroundObjectType.AntiArmorShip:
            case ForegroundObjectType.AntiArmorShipII:
            case ForegroundObjectType.AntiArmorShipIII:
            case ForegroundObjectType.BulletproofFighterIII:
            case ForegroundObjectType.AstroTrainStation:
            case ForegroundObjectType.Infiltrator:
            case ForegroundObjectType.InfiltratorII:
            case ForegroundObjectType.InfiltratorIII:
            case ForegroundObjectType.Spider:
            case ForegroundObjectType.SpiderII:
            case ForegroundObjectType.SpiderIII:
            case ForegroundObjectType.CaptiveHumanSettlement:
            case ForegroundObjectType.MLRSTurretIII:
            case ForegroundObjectType.TachyonMissile:
            case ForegroundObjectType.HiveGolem:
            case ForegroundObjectType.HiveGolemBroken:
            case ForegroundObjectType.Wasp:
            case ForegroundObjectType.FlakTurret:
            case ForegroundObjectType.FlakTurretII:
            case ForegroundObjectType.FlakTurretIII:
            case ForegroundObjectType.FlakTurretRemains:
            case ForegroundObjectType.FlakTurretIIRemains:
            case ForegroundObjectType.FlakTurretIIIRemains:
            case ForegroundObjectType.SpireMiningShip:
            case ForegroundObjectType.TachyonBeamEmitter:
            case ForegroundObjectType.StealthTachyonBeamEmitter:
            case ForegroundObjectType.RiotControlStarshipI:
            case ForegroundObjectType.RiotControlMachineGunI:
            case ForegroundObjectType.RiotControlLaserI:
            case ForegroundObjectType.RiotControlShotgunI:
            case ForegroundObjectType.RiotControlTazerI:
            case ForegroundObjectType.RiotShieldI:
            default:
                throw new System.Exception("Tried to initialize " + Type + " on OtherObject!");
        }
        // Derived after the switch, so it reflects whatever radius the case set. This runs only
        // for types that did not throw.
        Radius2X = Radius + Radius;
        // These two flags must be set before the next check, which reads them when deciding
        // NeedsMobileData.
        if (IsWormhole) NeedsWormholeData = true;
        if (IsShot) NeedsShotData = true;
        // For example, ShotRailgun has MoveSpeed 0 but IsShot, so NeedsShotData and then
        // NeedsMobileData become true. A Rock type has none of these inputs and stays false.
        if ((IsResource || IsExplosion || NeedsWormholeData || NeedsShotData || MoveSpeed > 0) || MovesNonSim) NeedsMobileData = true;
    }
    /// <summary>
    /// This is the only overload that defaults MaxAnimationIndex to 1. Each of the others passes
    /// its own value through to the full overload.
    /// </summary>
    public void InitializeAnimator(string BaseImageName)
    {
        InitializeAnimator(BaseImageName, "", 1, 0, false, Mat.Zero, false, SpriteDict.None, 0);
    }
    /// <summary>
    /// Fills in an empty far-zoom name, a non-rotating zero offset, no looping and SpriteDict.None
    /// with size 0. Most shot cases call this overload with 0 and 0.
    /// </summary>
    public void InitializeAnimator(string BaseImageName, int MaxAnimationIndex, int MaxAnimationSkipCount)
    {
        InitializeAnimator(BaseImageName, "", MaxAnimationIndex, MaxAnimationSkipCount, false, Mat.Zero, false, SpriteDict.None, 0);
    }
    /// <summary>
    /// Used by the explosion cases to pass a SpriteDict and image size, while keeping the other
    /// defaults of the three-argument overload.
    /// </summary>
    public void InitializeAnimator(string BaseImageName, int MaxAnimationIndex, int MaxAnimationSkipCount, SpriteDict SpriteDict, int SpriteDictImageSize)
    {
        InitializeAnimator(BaseImageName, "", MaxAnimationIndex, MaxAnimationSkipCount, false, Mat.Zero, false, SpriteDict, SpriteDictImageSize);
    }
    /// <summary>
    /// Same defaults as the three-argument overload, but with an explicit far-zoom image name.
    /// </summary>
    public void InitializeAnimator(string BaseImageName, string FarZoomImageName, int MaxAnimationIndex, int MaxAnimationSkipCount)
    {
        InitializeAnimator(BaseImageName, FarZoomImageName, MaxAnimationIndex, MaxAnimationSkipCount, false, Mat.Zero, false, SpriteDict.None, 0);
    }
    /// <summary>
    /// Used by the capsule and wormhole cases to set far-zoom rotation and looping. SpriteDict
    /// stays None with size 0.
    /// </summary>
    public void InitializeAnimator(string BaseImageName, string FarZoomImageName, int MaxAnimationIndex, int MaxAnimationSkipCount, bool FarZoomImageRotates, FInt FarZoomImageRotationOffsetRadians, bool IsAnimationLooping)
    {
        InitializeAnimator(BaseImageName, FarZoomImageName, MaxAnimationIndex, MaxAnimationSkipCount, FarZoomImageRotates, FarZoomImageRotationOffsetRadians, IsAnimationLooping, SpriteDict.None, 0);
    }
    /// <summary>
    /// Sets BaseAnimator for the current Type. For a cached type, it reuses the entry in
    /// ForegroundObject.TypeAnimators when one exists and either no animator is set yet or the
    /// image names match. Otherwise it builds a new animator and, for cached types, stores it in
    /// TypeAnimators, replacing any earlier entry.
    /// </summary>
    public void InitializeAnimator(string BaseImageName, string FarZoomImageName, int MaxAnimationIndex, int MaxAnimationSkipCount, bool FarZoomImageRotates, FInt FarZoomImageRotationOffsetRadians, bool IsAnimationLooping, SpriteDict SpriteDict, int SpriteDictImageSize)
    {
        // Reset on every call, so a later call cannot inherit false from an earlier one.
        UsesTypeAnimator = true;
        // These nine types are not cached per type. Their animator acts as a template, and
        // GetAnimatorForUse copies it for each use. The lightning balls are not in this list, so
        // they are cached.
        switch(Type)
        {
            case ForegroundObjectType.ExplosionShieldBlock:
            case ForegroundObjectType.Shield:
            case ForegroundObjectType.ExplosionLarge:
            case ForegroundObjectType.ExplosionSmall:
            case ForegroundObjectType.ExplosionLarge2:
            case ForegroundObjectType.ExplosionLargeGrenade:
            case ForegroundObjectType.ExplosionGrenade:
            case ForegroundObjectType.ExplosionLargeGreen:
            case ForegroundObjectType.ExplosionLargeBlue:
                UsesTypeAnimator = false;
                break;
        }
        // A fresh record has BaseAnimator null, so it takes any cached animator for its type
        // without comparing image names. The comparison only matters if this method runs again on
        // the same record.
        if ((UsesTypeAnimator) && (ForegroundObject.TypeAnimators[(int)Type] != null) && ((BaseAnimator == null) || (BaseAnimator.BaseImageName == BaseImageName)))
            BaseAnimator = ForegroundObject.TypeAnimators[(int)Type];
        else
        {
            // A new animator is built whenever the cache is bypassed, missing or holds an animator
            // for a different image name.
            BaseAnimator = new ForegroundObjectAnimator(Type);
            BaseAnimator.IsTypeBasedAnimator = UsesTypeAnimator;
            // Caching happens before the remaining fields are filled in. Because the cache holds
            // this same object, the values assigned below are also what the cached entry holds.
            if (UsesTypeAnimator) ForegroundObject.TypeAnimators[(int)Type] = BaseAnimator;
            BaseAnimator.BaseImageName = BaseImageName;
            BaseAnimator.FarZoomImageName = FarZoomImageName;
            BaseAnimator.MaxAnimationIndex = MaxAnimationIndex;
            BaseAnimator.MaxAnimationSkipCount = MaxAnimationSkipCount;
            BaseAnimator.FarZoomImageRotates = FarZoomImageRotates;
            BaseAnimator.FarZoomImageRotationOffsetRadians = FarZoomImageRotationOffsetRadians;
            // The degree value is derived from the radian offset at the same time. For the capsule
            // and wormholes, which pass Mat.Zero, this is the conversion of zero.
            BaseAnimator.FarZoomImageRotationOffsetDegrees = Mat.RadiansToDegrees(FarZoomImageRotationOffsetRadians);
            BaseAnimator.IsAnimationLooping = IsAnimationLooping;
            BaseAnimator.SpriteDict = SpriteDict;
            BaseAnimator.SpriteDictImageSize = SpriteDictImageSize;
            // Called only after every setting above is assigned, so it runs with this record's
            // final image names, frame count and SpriteDict values.
            BaseAnimator.InitializeImages(false, true, true);
        }
    }
    /// <summary>
    /// Returns the animator an object of this type should use. Cached types share one instance;
    /// each call for the nine uncached types gets its own new animator.
    /// </summary>
    public ForegroundObjectAnimator GetAnimatorForUse()
    {
        if (UsesTypeAnimator)
        {
            // The shared instance is returned as is, so changes made through it, such as
            // SkipIfSmallerThan, affect every user of the type. For None and the types that break
            // without setting anything, this is null.
            return BaseAnimator;
        }
        else
        {
            // The copy is marked as not type-based, and the cache in
            // ForegroundObject.TypeAnimators is not touched.
            ForegroundObjectAnimator B = new ForegroundObjectAnimator(Type);
            B.IsTypeBasedAnimator = false;
            B.BaseImageName = BaseAnimator.BaseImageName;
            B.FarZoomImageName = BaseAnimator.FarZoomImageName;
            B.MaxAnimationIndex = BaseAnimator.MaxAnimationIndex;
            B.MaxAnimationSkipCount = BaseAnimator.MaxAnimationSkipCount;
            B.FarZoomImageRotates = BaseAnimator.FarZoomImageRotates;
            B.FarZoomImageRotationOffsetRadians = BaseAnimator.FarZoomImageRotationOffsetRadians;
            B.FarZoomImageRotationOffsetDegrees = BaseAnimator.FarZoomImageRotationOffsetDegrees;
            B.IsAnimationLooping = BaseAnimator.IsAnimationLooping;
            B.SpriteDict = BaseAnimator.SpriteDict;
            B.SpriteDictImageSize = BaseAnimator.SpriteDictImageSize;
            // The image fields are assigned straight from the template, so the copy skips the
            // InitializeImages call that the template received.
            B.Images = BaseAnimator.Images;
            B.Image = BaseAnimator.Image;
            B.ColorMaskImage = BaseAnimator.ColorMaskImage;
            B.FarZoomImage = BaseAnimator.FarZoomImage;
            B.FarZoomBorderImage = BaseAnimator.FarZoomBorderImage;
            // Each copy gets its own new Counter built from the template's increment, bounds,
            // direction and realtime setting, so the copy never shares the template's Counter
            // object.
            B.counter = new Counter(BaseAnimator.counter.Increment, BaseAnimator.counter.MinIntCount, BaseAnimator.counter.MaxIntCount, BaseAnimator.counter.CountsUpAndDown, BaseAnimator.counter.UsesRealtime);
            return B;
        }
    }
}
