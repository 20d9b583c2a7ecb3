/*
 * Builds the per-cap-scale stat tables for a unit type, and loads and wires up the image animator
 * that all units sharing a close-zoom image type use. ComputeUnitScaleAlternates fills
 * scaleAlternatives with one stat set per UnitCapScaleType ordinal, scaling base values by powers
 * of two. The InitializePlayerTypeAnimator and InitializeAnimator overloads fill in defaults and
 * funnel into the eight-argument InitializeAnimator. That method creates at most one animator per
 * LoadedCloseZoomImageType and caches it in ForegroundObject.TypeAnimators for reuse.
 * LoadStaticImagesIfNotLoadedAndInitialize loads the textures before calling that method, and
 * SetFarZoomCircle reads the animator's far zoom image, so it gives a different result before and
 * after initialization.
 */
using System;
using UnityEngine;

public partial class ForegroundUnitTypeImmutable {

/// <summary>
/// Leaves scaleAlternatives untouched when the type has no scaled caps, is not auto-created and is
/// not an insta-killer. Otherwise it replaces the whole array with one freshly built set per scale
/// ordinal.
/// </summary>
void ComputeUnitScaleAlternates ()
{
	Boolean  hasScaledCaps = this.UsesScaledShipCaps;
	Boolean  isAutoCreated = this.BaseAutoCreateAtBuildPointCount > 0 || this.BaseAbstractedAutoFactoryBuildPointsPerShip > 0;
	Boolean  isInstaKiller = this.InstaKillsLowerShips;
	//Check for non-ship items.  Return if this is literally going to do nothing for us.
	if ( ( !hasScaledCaps ) && ( !isAutoCreated ) && ( !isInstaKiller ) )
		return;

	// Indexed by the integer value of UnitCapScaleType, so the array is sized to cover every
	// ordinal up to UnitCapScaleData.LargestOrdinal.
	this.scaleAlternatives = new UnitDataScaledStatisticsSet[ ( Int32 ) ( UnitCapScaleData.LargestOrdinal + 1 ) ];
	for ( Int32 i = 0; i<this.scaleAlternatives.Length; i++ )
	{
		UnitCapScaleType  category = ( UnitCapScaleType ) ( i );
		// The shift is a power-of-two exponent. UltraLow uses 3 (factor 8), Low uses 2 (factor 4),
		// Normal uses 1 (factor 2), and High and any later ordinal use 0, which keeps the base
		// values.
		Int32  totalShift;
		switch ( category )
		{
			case UnitCapScaleType.UltraLow:
				totalShift = 3;
				break;
			case UnitCapScaleType.Low:
				totalShift = 2;
				break;
			case UnitCapScaleType.Normal:
				totalShift = 1;
				break;
			case UnitCapScaleType.High:
				totalShift = 0;
				break;
			default:
				totalShift = 0;
				break;
		}
		UnitDataScaledStatisticsSet  newSet = new  UnitDataScaledStatisticsSet();
		
		Boolean  isMultiply = totalShift < 0;
		if ( isMultiply )
			totalShift = -totalShift;
		
		// Every field starts as an unscaled copy of the base value, with the two metal costs
		// summed. With a zero shift, these copies are the final values.
		newSet.ScaledMetalCost = this.BaseMetalCost + this.BaseOtherMetalCost;
		newSet.ScaledEnergyUse = this.BaseEnergyUse;
		newSet.ScaledMaxHealth = this.BaseMaxHealth;
		newSet.ScaledRegenPerSecond = this.BaseRegenPerSecond;
		newSet.ScaledGetsEatenPerSecond = this.BaseGetsEatenPerSecond;
		newSet.ScaledAttackPower = this.BaseAttackPower;
		newSet.ScaledArmorRating = this.BaseArmorRating;
		newSet.ScaledArmorPiercing = this.BaseArmorPiercing;
		newSet.ScaledLoneUnitCircularAreaForPurposesOfBoostCapacityCalculation = this.BaseLoneUnitCircularAreaForPurposesOfBoostCapacityCalculation;
		newSet.ScaledMunitionsBoostCircularArea = this.BaseMunitionsBoostCircularArea;
		newSet.ScaledShieldBoostCircularArea = this.BaseShieldBoostCircularArea;
		// Mat.One.RawValue is a cap scale of exactly one, the value left in place when no shift
		// applies.
		newSet.ShipCapScaleRawValue = Mat.One.RawValue;
		newSet.ScaledAutoCreateAtBuildPointCount = this.BaseAutoCreateAtBuildPointCount;
		newSet.ScaledAbstractedAutoFactoryBuildPointsPerShip = this.BaseAbstractedAutoFactoryBuildPointsPerShip;
		newSet.ScaledAbstractedAutoFactoryMaxShipsQuasiStored = this.BaseAbstractedAutoFactoryMaxShipsQuasiStored;
		newSet.ScaledAbstractedAutoFactoryMinimumShipsForSpawn = this.BaseAbstractedAutoFactoryMinimumShipsForSpawn;
		newSet.ScaledAttackRechargeSeconds = this.BaseAttackRechargeSeconds;
		newSet.ScaledStrength = this.BaseStrength;
		newSet.ScaledStrengthIgnoringMark = this.BaseStrengthIgnoringMark;
		newSet.ScaledNumberThatFitIntoOneStrengthIgnoringMark = this.BaseNumberThatFitInOneStrengthIgnoringMark;
		
		if ( totalShift != 0 )
		{
			if ( isMultiply )
			{
				if ( hasScaledCaps )
				{
					newSet.ScaledMetalCost = (this.BaseMetalCost>>totalShift) + (this.BaseOtherMetalCost>>totalShift);
					newSet.ScaledEnergyUse = this.BaseEnergyUse >> totalShift;
					newSet.ScaledMaxHealth = this.BaseMaxHealth >> totalShift;
					newSet.ScaledRegenPerSecond = this.BaseRegenPerSecond>>totalShift;
					newSet.ScaledGetsEatenPerSecond = this.BaseGetsEatenPerSecond>>totalShift;
					newSet.ScaledAttackPower = this.BaseAttackPower>>totalShift;
					newSet.ScaledArmorRating = this.BaseArmorRating>>totalShift;
					newSet.ScaledArmorPiercing = this.BaseArmorPiercing>>totalShift;
					newSet.ScaledLoneUnitCircularAreaForPurposesOfBoostCapacityCalculation = this.BaseLoneUnitCircularAreaForPurposesOfBoostCapacityCalculation>>totalShift;
					newSet.ScaledMunitionsBoostCircularArea = this.BaseMunitionsBoostCircularArea>>totalShift;
					newSet.ScaledShieldBoostCircularArea = this.BaseShieldBoostCircularArea>>totalShift;
					newSet.ShipCapScaleRawValue = Mat.One.RawValue << totalShift;
					newSet.ScaledStrength = this.BaseStrength>>totalShift;
					newSet.ScaledStrengthIgnoringMark = this.BaseStrengthIgnoringMark>>totalShift;
					newSet.ScaledNumberThatFitIntoOneStrengthIgnoringMark = this.BaseNumberThatFitInOneStrengthIgnoringMark<<totalShift;
				}
				//If this is an auto-created unit or able to spawn a unit to raise the scale, 
				//  then we should adjust the relevant fields as well
				if ( isAutoCreated )
				{
					newSet.ScaledAutoCreateAtBuildPointCount = this.BaseAutoCreateAtBuildPointCount>>totalShift;
					newSet.ScaledAbstractedAutoFactoryBuildPointsPerShip = this.BaseAbstractedAutoFactoryBuildPointsPerShip>>totalShift;
					newSet.ScaledAbstractedAutoFactoryMaxShipsQuasiStored = this.BaseAbstractedAutoFactoryMaxShipsQuasiStored<<totalShift;
					newSet.ScaledAbstractedAutoFactoryMinimumShipsForSpawn = this.BaseAbstractedAutoFactoryMinimumShipsForSpawn<<totalShift;
				}
				//If this is able to spawn a new ship and are obscenely lethal, 
				//  then adjust the recharge time down by how much our spawning power is lowered.
				//  We don't do anything if we're not lethal, because we're not dropping the power EQUAL
				//  to the scaling factor, just relative to it, and we don't want to do that all the time.
				if ( isInstaKiller )
				{
					newSet.ScaledAttackRechargeSeconds = this.BaseAttackRechargeSeconds>>totalShift;
					newSet.ScaledAttackPower = this.BaseAttackPower>>totalShift;
				}
			}
			else
			{
				// With scaled caps, cost and combat stats are multiplied by 2^shift while the cap
				// scale and the number that fit in one strength are divided by it. For Low (shift
				// 2), a BaseMaxHealth of 1000 becomes 4000, the cap scale becomes Mat.One.RawValue
				// >> 2 (a quarter), and a fit count of 8 becomes 2.
				if ( hasScaledCaps )
				{
					// Each metal cost is shifted on its own before the sum, so the result equals
					// the scaled total of the two.
					newSet.ScaledMetalCost = (this.BaseMetalCost << totalShift) + (this.BaseOtherMetalCost<<totalShift);
					newSet.ScaledEnergyUse = this.BaseEnergyUse<<totalShift;
					newSet.ScaledMaxHealth = this.BaseMaxHealth << totalShift;
					newSet.ScaledRegenPerSecond = this.BaseRegenPerSecond<<totalShift;
					newSet.ScaledGetsEatenPerSecond = this.BaseGetsEatenPerSecond<<totalShift;
					newSet.ScaledAttackPower = this.BaseAttackPower<<totalShift;
					newSet.ScaledArmorRating = this.BaseArmorRating<<totalShift;
					newSet.ScaledArmorPiercing = this.BaseArmorPiercing<<totalShift;
					newSet.ScaledLoneUnitCircularAreaForPurposesOfBoostCapacityCalculation = this.BaseLoneUnitCircularAreaForPurposesOfBoostCapacityCalculation<<totalShift;
					newSet.ScaledMunitionsBoostCircularArea = this.BaseMunitionsBoostCircularArea<<totalShift;
					newSet.ScaledShieldBoostCircularArea = this.BaseShieldBoostCircularArea<<totalShift;
					newSet.ShipCapScaleRawValue =  Mat.One.RawValue >> totalShift;
					newSet.ScaledStrength = this.BaseStrength<<totalShift;
					newSet.ScaledStrengthIgnoringMark = this.BaseStrengthIgnoringMark<<totalShift;
					newSet.ScaledNumberThatFitIntoOneStrengthIgnoringMark = this.BaseNumberThatFitInOneStrengthIgnoringMark>>totalShift;
				}
				//If this is an auto-created unit or able to spawn a unit to raise the scale, 
				//  then we should adjust the relevant fields as well
				if ( isAutoCreated )
				{
					// Auto-created units need 2^shift times the build points per ship, and their
					// stored and minimum-for-spawn counts are divided. For Low, 100 build points
					// become 400, and a max stored of 6 becomes 6 >> 2 = 1. No floor is applied to
					// these counts afterwards, so small values can reach 0.
					newSet.ScaledAutoCreateAtBuildPointCount = this.BaseAutoCreateAtBuildPointCount<<totalShift;
					newSet.ScaledAbstractedAutoFactoryBuildPointsPerShip = this.BaseAbstractedAutoFactoryBuildPointsPerShip<<totalShift;
					newSet.ScaledAbstractedAutoFactoryMaxShipsQuasiStored = this.BaseAbstractedAutoFactoryMaxShipsQuasiStored>>totalShift;
					newSet.ScaledAbstractedAutoFactoryMinimumShipsForSpawn = this.BaseAbstractedAutoFactoryMinimumShipsForSpawn>>totalShift;
				}
				//If this is able to spawn a new ship and are obscenely lethal, 
				//  then adjust the recharge time up by how much our spawning power is increased.
				//  We don't do anything if we're not lethal, because we're not changing the power EQUAL
				//  to the scaling factor, just relative to it, and we don't want to do that all the time.
				if ( isInstaKiller )
				{
					// Insta-killers get recharge time and attack power multiplied. When
					// hasScaledCaps also holds, the attack power written here matches the value
					// already set above.
					newSet.ScaledAttackRechargeSeconds = this.BaseAttackRechargeSeconds<<totalShift;
					newSet.ScaledAttackPower = this.BaseAttackPower<<totalShift;
				}
			}
			//This should never scale any of these down to zero if it was more than 0
			if ( newSet.ScaledMaxHealth < 1)
				newSet.ScaledMaxHealth = 1;
			if ( this.BaseRegenPerSecond >= 1 && newSet.ScaledRegenPerSecond < 1)
				newSet.ScaledRegenPerSecond = 1;
			if ( this.BaseGetsEatenPerSecond >= 1 && newSet.ScaledGetsEatenPerSecond < 1)
				newSet.ScaledGetsEatenPerSecond = 1;
			if ( this.BaseAttackPower >= 1 && newSet.ScaledAttackPower < 1) 
				newSet.ScaledAttackPower = 1;
			if ( this.BaseArmorRating >= 1 && newSet.ScaledArmorRating < 1) 
				newSet.ScaledArmorRating = 1;
			if ( this.BaseArmorPiercing >= 1 && newSet.ScaledArmorPiercing < 1) 
				newSet.ScaledArmorPiercing = 1;
			// The cap scale raw value is kept at no less than one raw unit, so the right shift can
			// never leave a zero scale.
			if ( newSet.ShipCapScaleRawValue < 1)
				newSet.ShipCapScaleRawValue =  1;
			if ( this.BaseAttackRechargeSeconds >= 1 && newSet.ScaledAttackRechargeSeconds < 1)
				newSet.ScaledAttackRechargeSeconds = 1;
			//Only change it if they started with more than 0
			if ( this.BaseStrength > 0 && newSet.ScaledStrength.RawValue < 1)
				newSet.ScaledStrength.RawValue = 1;
			// Strength fields are FInt-style values, so the floor is one raw unit, not one whole
			// unit. It is applied only when the base was positive.
			if ( this.BaseStrengthIgnoringMark > 0 && newSet.ScaledStrengthIgnoringMark.RawValue < 1)
				newSet.ScaledStrengthIgnoringMark.RawValue = 1;
			if ( this.BaseNumberThatFitInOneStrengthIgnoringMark > 0 && newSet.ScaledNumberThatFitIntoOneStrengthIgnoringMark.RawValue < 1)
				newSet.ScaledNumberThatFitIntoOneStrengthIgnoringMark.RawValue = 1;
		}

		// Every ordinal gets a set, including High and any ordinal past the switch, which hold the
		// unscaled copies.
		this.scaleAlternatives[ i ] = newSet;
	}
}

/// <summary>
/// Defaults to a non-rotating far zoom image with zero offset and a non-looping animation.
/// </summary>
void InitializePlayerTypeAnimator ( String FarZoomImageName, Int32 MaxAnimationIndex, Int32 MaxAnimationSkipCount )
{
	this.InitializePlayerTypeAnimator( FarZoomImageName, MaxAnimationIndex, MaxAnimationSkipCount, false, Mat.Zero, false );
}
void InitializePlayerTypeAnimator ( String FarZoomImageName, Int32 MaxAnimationIndex, Int32 MaxAnimationSkipCount, Boolean FarZoomImageRotates, FInt FarZoomImageRotationOffset )
{
	this.InitializePlayerTypeAnimator( FarZoomImageName, MaxAnimationIndex, MaxAnimationSkipCount, FarZoomImageRotates, FarZoomImageRotationOffset, false );
}
void InitializePlayerTypeAnimator ( String FarZoomImageName, Int32 MaxAnimationIndex, Int32 MaxAnimationSkipCount, Boolean FarZoomImageRotates, FInt FarZoomImageRotationOffset, Boolean IsAnimationLooping )
{
	// If another type already built an animator for this close-zoom image type, that shared
	// instance is assigned even when this type already had an animator. Otherwise the images come
	// from the folder "Ships/<image type>/".
	if ( ForegroundObject.TypeAnimators[ ( Int32 ) ( this.LoadedCloseZoomImageType ) ] != null )
		this.Animator = ( ForegroundObject.TypeAnimators[ ( Int32 ) ( this.LoadedCloseZoomImageType ) ] );
	else
		this.InitializeAnimator( "Ships/" + this.LoadedCloseZoomImageType + "/", FarZoomImageName, MaxAnimationIndex, MaxAnimationSkipCount, FarZoomImageRotates, FarZoomImageRotationOffset, IsAnimationLooping );
}

/// <summary>
/// Defaults to no far zoom image, one animation frame and no skipping, with no rotation and no
/// looping.
/// </summary>
void InitializeAnimator ( String BaseImageName )
{
	this.InitializeAnimator( BaseImageName, "", 1, 0, false, Mat.Zero, false );
}
void InitializeAnimator ( String BaseImageName, Int32 MaxAnimationIndex, Int32 MaxAnimationSkipCount )
{
	this.InitializeAnimator( BaseImageName, "", MaxAnimationIndex, MaxAnimationSkipCount, false, Mat.Zero, false );
}
void InitializeAnimator ( String BaseImageName, String FarZoomImageName, Int32 MaxAnimationIndex, Int32 MaxAnimationSkipCount )
{
	this.InitializeAnimator( BaseImageName, FarZoomImageName, MaxAnimationIndex, MaxAnimationSkipCount, false, Mat.Zero, false );
}
/// <summary>
/// Loads the base texture, the optional color mask, the far zoom icon and, if asked, the buy and
/// tech icons, then builds the animator with a single frame and a skip count of 1. It passes
/// HasColorMask straight to the eight-argument overload, so the per-type color mask exclusions in
/// the seven-argument overload are not applied here.
/// </summary>
void LoadStaticImagesIfNotLoadedAndInitialize ( String BaseImageFolder, String FarZoomImageName, Int32 BaseImageSideLength, Boolean HasColorMask, Int32 FarZoomImageSideLength, Boolean FarZoomImageRotates, FInt FarZoomImageRotationOffsetRadius, Boolean IncludeBuyImages, Boolean IncludeTechImages )
{
	if ( BaseImageFolder == "" )
	{
		// A blank folder logs and returns before anything is loaded, so no animator is created by
		// this call.
		ZenmevelDebugging.ZenmevelDebugLog( "Blank image!" + this.Type, Verbosity.Displayed );
		return;
	}
	
	// These two switches load the named module images without the type's expansion by using
	// Expansion.None. Every other folder and icon name uses AssociatedExpansion.
	Expansion  baseImageExpansion = this.AssociatedExpansion;
	switch ( BaseImageFolder )
	{
		case "Ships/HitmanMissileModuleV/":
			baseImageExpansion = Expansion.None;
			break;
	}
	
	Expansion  farZoomExpansion = this.AssociatedExpansion;
	switch ( FarZoomImageName )
	{
		case "GalaxyView/Module":
			farZoomExpansion = Expansion.None;
			break;
	}
	
	// Appending the integer 1 makes the texture name the folder path followed by "1". The color
	// mask name below uses the same folder with "ColorMask" appended.
	String  baseImageFullName = BaseImageFolder + 1;
	Game.Instance.LoadImage( baseImageFullName, BaseImageSideLength, ( Int32 ) baseImageExpansion, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp );
	if ( HasColorMask )
	{
		String  colorMaskName = BaseImageFolder + "ColorMask";
		Game.Instance.LoadImage( colorMaskName, BaseImageSideLength, ( Int32 ) baseImageExpansion, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp );
	}
		
	Game.Instance.LoadShipIcon( FarZoomImageName, FarZoomImageSideLength, ( Int32 ) farZoomExpansion );
	
	//Initialize the animator
	this.InitializeAnimator( BaseImageFolder, FarZoomImageName, 1, 1, FarZoomImageRotates, FarZoomImageRotationOffsetRadius, false, HasColorMask );

	if ( IncludeBuyImages )
	{
		// An empty BuyText is filled with the close-zoom image type's name, or with the object
		// type's name when that image type has its default value. The result stays stored on this
		// type.
		if ( this.BuyText == "" )
		{
			if ( this.LoadedCloseZoomImageType != default( ForegroundObjectType ) )
				this.BuyText = this.LoadedCloseZoomImageType.ToString();
			else
				this.BuyText = this.Type.ToString();
		}
		Game.Instance.LoadImage( "Buy/" + this.BuyText, 64, ( Int32 ) this.AssociatedExpansion, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp );
	}
	if ( IncludeTechImages )
	{
		// The tech icon name uses BuyText as it stands. BuyText is only filled from the type names
		// when IncludeBuyImages is also set.
		Game.Instance.LoadImage( "Tech/Unlock" + this.BuyText, 64, ( Int32 ) this.AssociatedExpansion, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp );
	}
}

/// <summary>
/// Starts from the type's LoadColorMask setting and forces it off for the listed object types and
/// ship types before delegating.
/// </summary>
void InitializeAnimator ( String BaseImageName, String FarZoomImageName, Int32 MaxAnimationIndex, Int32 MaxAnimationSkipCount, Boolean FarZoomImageRotates, FInt FarZoomImageRotationOffsetRadians, Boolean IsAnimationLooping )
{
	Boolean  loadCM = this.LoadColorMask;
	switch ( this.Type )
	{
		case ForegroundObjectType.WormholeAI:
		case ForegroundObjectType.ForcefieldModule:
		case ForegroundObjectType.ForcefieldModuleII:
		case ForegroundObjectType.ForcefieldModuleIII:
		case ForegroundObjectType.ForcefieldModuleIV:
		case ForegroundObjectType.Reptite:
		case ForegroundObjectType.Pysite:
		case ForegroundObjectType.Xampite:
		case ForegroundObjectType.Ebonite:
		case ForegroundObjectType.Adamantite:
		case ForegroundObjectType.Titanite:
		case ForegroundObjectType.CoreShieldGeneratorGroupAPrime:
		case ForegroundObjectType.CoreShieldGeneratorGroupBSecondary:
		case ForegroundObjectType.CoreShieldGeneratorGroupCSecondary:
		case ForegroundObjectType.CoreShieldGeneratorGroupDSecondary:
		case ForegroundObjectType.CoreShieldGeneratorGroupESecondary:
			loadCM = false;
			break;
	}
	switch ( this.ShipType )
	{
		case ShipType.Command_Post:
		case ShipType.Guardian:
		case ShipType.AIBeachhead:
		case ShipType.WormholeGuardPost:
		case ShipType.AISentinel:
			loadCM = false;
			break;
	}
	this.InitializeAnimator( BaseImageName, FarZoomImageName, MaxAnimationIndex, MaxAnimationSkipCount, FarZoomImageRotates, FarZoomImageRotationOffsetRadians, IsAnimationLooping, loadCM );
}
void InitializeAnimator ( String BaseImageName, String FarZoomImageName, Int32 MaxAnimationIndex, Int32 MaxAnimationSkipCount, Boolean FarZoomImageRotates, FInt FarZoomImageRotationOffsetRadians, Boolean IsAnimationLooping, Boolean LoadColorMask )
{
	// An animator that is already set is kept as is, so the arguments of any later call are
	// ignored.
	if ( this.Animator != null )
		return; //We've already been initialized
	if ( ForegroundObject.TypeAnimators[ ( Int32 ) ( this.LoadedCloseZoomImageType ) ] != null )
		this.Animator = ( ForegroundObject.TypeAnimators[ ( Int32 ) ( this.LoadedCloseZoomImageType ) ] );
	else
	{
		// The new animator is stored in the shared table before its fields are set. Every later
		// type with the same LoadedCloseZoomImageType reuses this instance and the settings given
		// here.
		this.Animator = new ForegroundObjectAnimator( this.LoadedCloseZoomImageType );
		this.Animator.IsTypeBasedAnimator = true;
		ForegroundObject.TypeAnimators[ ( Int32 ) ( this.LoadedCloseZoomImageType ) ] = this.Animator;
	
		this.Animator.BaseImageName = BaseImageName;
		this.Animator.FarZoomImageName = FarZoomImageName;
		this.Animator.MaxAnimationIndex = MaxAnimationIndex;
		this.Animator.MaxAnimationSkipCount = MaxAnimationSkipCount;
		this.Animator.FarZoomImageRotates = FarZoomImageRotates;
		this.Animator.FarZoomImageRotationOffsetRadians = FarZoomImageRotationOffsetRadians;
		// Offsets are kept in both radians and degrees, so the degree copy is computed once here
		// from the radian argument.
		this.Animator.FarZoomImageRotationOffsetDegrees = Mat.RadiansToDegrees( FarZoomImageRotationOffsetRadians );
		this.Animator.IsAnimationLooping = IsAnimationLooping;
		// The chosen color mask flag is also written back to this type, which is where the
		// seven-argument overload later reads its starting value.
		this.LoadColorMask = LoadColorMask;
		
		Boolean shouldScanForProjectiles = false;
		// Projectile scanning is turned on for fighters, missile ships and bombers, and for any
		// ship type listed in DatabaseContent.AllBonusShipTypes. The loop stops at the first
		// match.
		switch ( this.Type )
		{
			case ForegroundObjectType.Fighter:
			case ForegroundObjectType.MissileShip:
			case ForegroundObjectType.Bomber:
				shouldScanForProjectiles = true;
				break;
			default:
				for ( Int32 i = 0; i < DatabaseContent.AllBonusShipTypes.Length; i++ )
				{
					ShipType  c = DatabaseContent.AllBonusShipTypes[ i ];
					if ( c == this.ShipType )
					{
						shouldScanForProjectiles = true;
						break;
					}
				}
				break;
		}
		
		// Images load only after every animator field above is set, since the flags passed here
		// come from those settings.
		this.Animator.InitializeImages( this.LoadColorMask, shouldScanForProjectiles, true );

		//Do not let us end up with a type based animator without a far zoom image
		if ( !Game.IsUILess && this.Animator.FarZoomImage == null )
			throw new Exception( "No far zoom image set for " + this.Type + "!" );
	}
}

/// <summary>
/// An explicit FarZoomCircleSize above 0 wins. Otherwise a far zoom image larger than 32 gets size
/// 30, a half-height far zoom gets 10, and everything else gets 20. Before the animator exists, the
/// image-size check cannot apply, so the result may differ from a call made after initialization.
/// </summary>
public void SetFarZoomCircle ()
{
	if ( this.FarZoomCircleSize > 0 )
		this.FarZoomCircle = Circle.Sizes[ this.FarZoomCircleSize ];
	else if ( this.Animator != null && this.Animator.FarZoomImage != null && this.Animator.FarZoomImage.DesiredImageSize > 32 )
		this.FarZoomCircle = Circle.Sizes[ 30 ];
	else if ( this.IsHalfHeightFarZoom )
		this.FarZoomCircle = Circle.Sizes[ 10 ];
	else
		this.FarZoomCircle = Circle.Sizes[ 20 ];
}
}
