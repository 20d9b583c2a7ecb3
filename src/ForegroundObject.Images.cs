/*
 * InitializeImages loads every shared unit image once through Load, which asks Game.Instance for
 * each one with clamped wrapping. ShipLevelImages is filled last and also works as the done flag,
 * so later calls return at once.
 */
using UnityEngine;

public partial class ForegroundObject {
	/// <summary>
	/// Loads the images the units draw with once, on the main thread (see the fields in
	/// ForegroundObject.StaticFields): the mark numerals, the control group badges, the force fields, ranges
	/// and beams.
	/// </summary>
	public static void InitializeImages() {
		// ShipLevelImages is assigned only at the end, so a non-null value means every earlier
		// image has already been loaded.
		if ( ShipLevelImages != null )
			return;
		// Ten badges, one per control group number: "ControlGroup/0" through "ControlGroup/9".
		ControlGroupImages = new GameImage[10];
		for ( int i = 0; i < ControlGroupImages.Length; i++ )
			ControlGroupImages[i] = Load( "ControlGroup/" + i );
		StrongForceFieldImage = Load( "ForceField/Strong" );
		WeakForceFieldImage = Load( "ForceField/Weak" );
		ShipBasedForceFieldImage = Load( "ForceField/ShipBased" );
		TemporaryInvincibilityForceFieldImage = Load( "ForceField/TemporaryInvincibility" );
		CounterShotImage = Load( "Range/CounterShot" );
		EngineeringRangeImage = Load( "Range/Engineering" );
		BeamRepairImage = Load( "Beam/Repair" );
		BeamRepairFailureImage = Load( "Beam/RepairFailure" );
		BeamTractorImage = Load( "Beam/Tractor" );
		BeamTachyonImage = Load( "Beam/Tachyon" );
		BeamCloakingBoostImage = Load( "Beam/CloakingBoost" );
		BeamShieldBoostImage = Load( "Beam/ShieldBoost" );
		BeamMunitionsBoostImage = Load( "Beam/MunitionsBoost" );
		BeamWeaponImage = Load( "Beam/Weapon" );
		BeamWeaponIImage = Load( "Beam/WeaponI" );
		BeamWeaponIIImage = Load( "Beam/WeaponII" );
		BeamWeaponIIIImage = Load( "Beam/WeaponIII" );
		BeamWeaponIVImage = Load( "Beam/WeaponIV" );
		BeamWeaponVImage = Load( "Beam/WeaponV" );
		// Built in a local array, with one image per entry of ShipLevelStrings at the same index.
		// The field is set only after the whole array is filled.
		GameImage[] levels = new GameImage[ShipLevelStrings.Length];
		for ( int i = 0; i < levels.Length; i++ )
			levels[i] = Load( "ShipLevel/" + ShipLevelStrings[i] );
		ShipLevelImages = levels;
	}

	private static GameImage Load( string Name ) {
		// Clamp stops the texture from repeating at its edges when it is drawn.
		return Game.Instance.GetGameImage( Name, TextureWrapMode.Clamp );
	}
}
