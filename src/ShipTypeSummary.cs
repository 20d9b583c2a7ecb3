/*
 * Keeps per-unit-type counts for one summary icon, split into own, enemy, allied and elsewhere,
 * and draws that icon with a count or comparison label. Callers clear it with Reset, then feed
 * objects through the Add methods, which give each new unit type the next free slot in a set of
 * fixed parallel arrays. The total properties keep running maxima that outlive Reset. RenderSelf
 * picks a layered texture from static caches shared by every instance: one entry per unit type
 * (SummaryTypeImage) or one per control group number (SummaryGroupImage). The choice depends on
 * which side has ever had units, selection state and the detail window, and RenderSelf then draws
 * a count, guide or matchup label under the icon.
 */
using Zenmevel.Universal;
using UnityEngine;
using System.Collections.Generic;

public class ShipTypeSummary : IBoundedSelfRenderer {
	/// <summary>
	/// Capacity of every parallel per-type array below; slot i in each array describes the unit
	/// type held in foregroundObjectTypes[i].
	/// </summary>
	private const int MAX_FOREGROUND_OBJECT_TYPES_PER_SUMMARY = 100;
	public static int HALF_HEIGHT = 12;

	public int GroupIdentifierNumber;
	public int GroupAllegianceType;

	public ForegroundUnitType LocalPlayerUnitData = null;
	public ForegroundObject GlobalProtoType = null;
	/// <summary>
	/// Slots fill in order, and a slot holding None counts as free. Every lookup stops at the first
	/// None, so filled slots must stay contiguous from index 0. Reset leaves these assignments in
	/// place, so a type keeps its slot across resets.
	/// </summary>
	public ForegroundObjectType[] foregroundObjectTypes = new ForegroundObjectType[MAX_FOREGROUND_OBJECT_TYPES_PER_SUMMARY];
	/// <summary>
	/// Presence flags set by SetTypePresent and cleared by Reset or ClearObjectTypePresence; the
	/// Add methods do not touch them.
	/// </summary>
	private bool[] objectTypes = new bool[MAX_FOREGROUND_OBJECT_TYPES_PER_SUMMARY];
	private int[] objectTypeMyCounts = new int[MAX_FOREGROUND_OBJECT_TYPES_PER_SUMMARY];
	private int[] objectTypeElsewhereCounts = new int[MAX_FOREGROUND_OBJECT_TYPES_PER_SUMMARY];
	private int[] objectTypeEnemyCounts = new int[MAX_FOREGROUND_OBJECT_TYPES_PER_SUMMARY];
	private int[] objectTypeAlliesCounts = new int[MAX_FOREGROUND_OBJECT_TYPES_PER_SUMMARY];

	public bool HasMySinceReset = false;
	public bool HasAllySinceReset = false;
	public bool HasEnemySinceReset = false;
	public bool HasElsewhereSinceReset = false;
	/// <summary>
	/// Each private total is paired with a public maximum. The maxima are raised only by the
	/// property setters and are not cleared by Reset, so they record the highest count ever seen by
	/// this instance.
	/// </summary>
	private int totalMy = 0;
	public int MaxTotalMy = 0;
	private int totalEnemy = 0;
	public int MaxTotalEnemy = 0;
	private int totalAllies = 0;
	public int MaxTotalAllies = 0;

	public int LastHadGameSecond = 0;
	public int LastRenderGameSecond = 0;
	/// <summary>
	/// Planet of the most recent object passed to any Add or SetTypePresent call. A cold-storage
	/// planet takes priority over the current planet, and the value is left unchanged when both are
	/// null.
	/// </summary>
	public int PlanetNumberOfLastAdd = -1;
	public bool IsControlGroup = false;
	public int ControlGroupNumber = -1;
	public List<ForegroundUnitType> unitTypes = null;
	private GUIStyle style = null;


	/// <summary>
	/// Builds a summary for one unit type. Both the global prototype and the local player's unit
	/// data are looked up by the type's integer value. Either can stay null, and RenderSelf then
	/// draws only the plain inner image.
	/// </summary>
	public ShipTypeSummary( ForegroundObjectType Type, int GroupIdentifierNumber, int GroupAllegianceType ) {
		if ( DatabaseContent.FgPrototypes[(int)Type] != null )
			GlobalProtoType = DatabaseContent.FgPrototypes[(int)Type];

		// Uses the player whose UI this process shows, so LocalPlayerUnitData reflects that
		// player's version of the unit type.
		Player player = Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor );
		if ( player.UnitTypes != null )
			this.LocalPlayerUnitData = player.UnitTypes[(int)Type];

		this.GroupIdentifierNumber = GroupIdentifierNumber;
		this.GroupAllegianceType = GroupAllegianceType;

		this.style = MainCameraLogic.Instance.CurrentSkin.customStyles[1];
	}

	/// <summary>
	/// Builds a summary for a control group. Both branches borrow the same prototype (index 1) so
	/// RenderSelf has non-null data. Only the default branch sets IsControlGroup, so group number
	/// 10 leaves it false. RenderSelf indexes an 11-entry cache with ControlGroupNumber, so it must
	/// be between 0 and 10.
	/// </summary>
	public ShipTypeSummary( int ControlGroupNumber, int GroupIdentifierNumber, int GroupAllegianceType ) {
		this.GroupIdentifierNumber = GroupIdentifierNumber;
		this.ControlGroupNumber = ControlGroupNumber;
		this.GroupAllegianceType = GroupAllegianceType;

		switch ( this.ControlGroupNumber ){
			case 10: {
				//cloaked
				this.GlobalProtoType = DatabaseContent.FgPrototypes[1];
				this.LocalPlayerUnitData = this.GlobalProtoType.UnitData;
				break;
			}
			default: {
				this.IsControlGroup = true;
				this.GlobalProtoType = DatabaseContent.FgPrototypes[1];
				this.LocalPlayerUnitData = this.GlobalProtoType.UnitData;
				break;
			}
		}

		this.style = MainCameraLogic.Instance.CurrentSkin.customStyles[1];
	}

	/// <summary>
	/// Zeroes every slot's counts and presence flags but keeps slot-to-type assignments and the Max
	/// totals. Assigning 0 through the setters leaves the Has flags alone, so they are cleared
	/// explicitly afterwards.
	/// </summary>
	public void Reset() {
		for ( int i = 0; i < MAX_FOREGROUND_OBJECT_TYPES_PER_SUMMARY; i++ ) {
			objectTypes[i] = false;
			objectTypeMyCounts[i] = 0;
			objectTypeElsewhereCounts[i] = 0;
			objectTypeEnemyCounts[i] = 0;
			objectTypeAlliesCounts[i] = 0;
		}
		TotalMy = 0;
		TotalEnemy = 0;
		TotalAllies = 0;
		HasElsewhereSinceReset = false;
		HasMySinceReset = false;
		HasAllySinceReset = false;
		HasEnemySinceReset = false;
	}

	/// <summary>
	/// Marks the object's type as present, claiming a free slot if the type is new. If all slots
	/// hold other types, nothing is recorded.
	/// </summary>
	public void SetTypePresent( ForegroundObject obj ) {
		if ( obj.ColdStoragePlanet != null )
			PlanetNumberOfLastAdd = obj.ColdStoragePlanet.PlanetNumber;
		else if ( obj.CurrentPlanet != null )
			PlanetNumberOfLastAdd = obj.CurrentPlanet.PlanetNumber;

		// Linear scan: the first slot matching the type wins; otherwise the first free slot is
		// claimed. Because filled slots are contiguous, reaching a free slot means the type is not
		// yet stored.
		for ( int i = 0; i < foregroundObjectTypes.Length; i++ ) {
			if ( obj.UnitData.Immutable.Type == foregroundObjectTypes[i] ) {//existing type
				objectTypes[i] = true;
				return;
			} else if ( foregroundObjectTypes[i] == ForegroundObjectType.None ) {//free type
				foregroundObjectTypes[i] = obj.UnitData.Immutable.Type;
				objectTypes[i] = true;
				return;
			}
		}
	}

	/// <summary>
	/// Same slot search as SetTypePresent, but it counts an enemy unit. A newly claimed slot starts
	/// at 1 rather than being incremented, and TotalEnemy goes through its setter so the maximum
	/// and the flag update. An object whose type finds no slot is not counted.
	/// </summary>
	public void AddEnemy( ForegroundObject obj ) {
		if ( obj.ColdStoragePlanet != null )
			PlanetNumberOfLastAdd = obj.ColdStoragePlanet.PlanetNumber;
		else if ( obj.CurrentPlanet != null )
			PlanetNumberOfLastAdd = obj.CurrentPlanet.PlanetNumber;

		for ( int i = 0; i < foregroundObjectTypes.Length; i++ ) {
			if ( obj.UnitData.Immutable.Type == foregroundObjectTypes[i] ) {//existing type
				this.objectTypeEnemyCounts[i]++;
				TotalEnemy++;

				HasEnemySinceReset = true;
				return;
			} else if ( foregroundObjectTypes[i] == ForegroundObjectType.None ) {//free type
				foregroundObjectTypes[i] = obj.UnitData.Immutable.Type;
				this.objectTypeEnemyCounts[i] = 1;
				TotalEnemy++;

				HasEnemySinceReset = true;
				return;
			}
		}
	}

	/// <summary>
	/// Counts one of the local player's units in its type slot and in TotalMy. For example, three
	/// calls with the same new type put 1, 2, 3 in one slot and leave TotalMy at 3.
	/// </summary>
	public void AddMy( ForegroundObject obj ) {
		if ( obj.ColdStoragePlanet != null )
			PlanetNumberOfLastAdd = obj.ColdStoragePlanet.PlanetNumber;
		else if ( obj.CurrentPlanet != null )
			PlanetNumberOfLastAdd = obj.CurrentPlanet.PlanetNumber;

		for ( int i = 0; i < foregroundObjectTypes.Length; i++ ) {
			if ( obj.UnitData.Immutable.Type == foregroundObjectTypes[i] ) {//existing type
				objectTypeMyCounts[i]++;
				TotalMy++;

				HasMySinceReset = true;

				return;
			} else if ( foregroundObjectTypes[i] == ForegroundObjectType.None ) {//free type
				foregroundObjectTypes[i] = obj.UnitData.Immutable.Type;
				objectTypeMyCounts[i] = 1;
				TotalMy++;

				HasMySinceReset = true;

				return;
			}
		}
	}

	/// <summary>
	/// Counts an allied unit in its type slot and in TotalAllies, with the same slot search and
	/// overflow behaviour as AddMy.
	/// </summary>
	public void AddAlly( ForegroundObject obj ) {
		if ( obj.ColdStoragePlanet != null )
			PlanetNumberOfLastAdd = obj.ColdStoragePlanet.PlanetNumber;
		else if ( obj.CurrentPlanet != null )
			PlanetNumberOfLastAdd = obj.CurrentPlanet.PlanetNumber;

		for ( int i = 0; i < foregroundObjectTypes.Length; i++ ) {
			if ( obj.UnitData.Immutable.Type == foregroundObjectTypes[i] ) {//existing type
				objectTypeAlliesCounts[i]++;
				TotalAllies++;

				HasAllySinceReset = true;

				return;
			} else if ( foregroundObjectTypes[i] == ForegroundObjectType.None ) {//free type
				foregroundObjectTypes[i] = obj.UnitData.Immutable.Type;
				objectTypeAlliesCounts[i] = 1;
				TotalAllies++;

				HasAllySinceReset = true;

				return;
			}
		}
	}

	/// <summary>
	/// Counts own units elsewhere per type only. Unlike AddMy it leaves TotalMy unchanged, so these
	/// units affect neither the label nor the icon color.
	/// </summary>
	public void AddMyElsewhere( ForegroundObject obj ) {
		if ( obj.ColdStoragePlanet != null )
			PlanetNumberOfLastAdd = obj.ColdStoragePlanet.PlanetNumber;
		else if ( obj.CurrentPlanet != null )
			PlanetNumberOfLastAdd = obj.CurrentPlanet.PlanetNumber;

		for ( int i = 0; i < foregroundObjectTypes.Length; i++ ) {
			if ( obj.UnitData.Immutable.Type == foregroundObjectTypes[i] ) {//existing type
				objectTypeElsewhereCounts[i]++;

				HasElsewhereSinceReset = true;

				return;
			} else if ( foregroundObjectTypes[i] == ForegroundObjectType.None ) {//free type
				foregroundObjectTypes[i] = obj.UnitData.Immutable.Type;
				objectTypeElsewhereCounts[i] = 1;

				HasElsewhereSinceReset = true;

				return;
			}
		}
	}

	/// <summary>
	/// Clears presence flags up to the first free slot; slots beyond it cannot have been set since
	/// they hold no type.
	/// </summary>
	public void ClearObjectTypePresence() {
		for ( int i = 0; i < foregroundObjectTypes.Length; i++ ) {
			if ( foregroundObjectTypes[i] == ForegroundObjectType.None )
				return;
			objectTypes[i] = false;
		}
	}

	/// <summary>
	/// Returns the enemy count for a type, or 0 if the type has no slot. The scan stops at the
	/// first free slot because no assigned slot can follow it.
	/// </summary>
	public int GetEnemy( ForegroundObjectType type ) {
		for ( int i = 0; i < foregroundObjectTypes.Length; i++ ) {
			if ( foregroundObjectTypes[i] == ForegroundObjectType.None )
				return 0;
			if ( foregroundObjectTypes[i] == type )
				return objectTypeEnemyCounts[i];
		}
		return 0;
	}

	/// <summary>
	/// Same lookup as GetEnemy over the own-unit counts.
	/// </summary>
	public int GetMy( ForegroundObjectType type ) {
		for ( int i = 0; i < foregroundObjectTypes.Length; i++ ) {
			if ( foregroundObjectTypes[i] == ForegroundObjectType.None )
				return 0;
			if ( foregroundObjectTypes[i] == type )
				return objectTypeMyCounts[i];
		}
		return 0;
	}

	public int GetAlly( ForegroundObjectType type ) {
		for ( int i = 0; i < foregroundObjectTypes.Length; i++ ) {
			if ( foregroundObjectTypes[i] == ForegroundObjectType.None )
				return 0;
			if ( foregroundObjectTypes[i] == type )
				return objectTypeAlliesCounts[i];
		}
		return 0;
	}
	/// <summary>
	/// Same lookup as GetEnemy over the elsewhere counts filled by AddMyElsewhere.
	/// </summary>
	public int GetElsewhere( ForegroundObjectType type ) {
		for ( int i = 0; i < foregroundObjectTypes.Length; i++ ) {
			if ( foregroundObjectTypes[i] == ForegroundObjectType.None )
				return 0;
			if ( foregroundObjectTypes[i] == type )
				return objectTypeElsewhereCounts[i];
		}
		return 0;
	}

	/// <summary>
	/// Setter side effects: any positive value raises HasMySinceReset, and any value above
	/// MaxTotalMy becomes the new maximum. Lowering the total never lowers the maximum.
	/// </summary>
	public int TotalMy {
		get {
			return totalMy;
		}
		set {
			totalMy = value;
			if ( value > 0 )
				HasMySinceReset = true;

			if ( value > MaxTotalMy )
				MaxTotalMy = value;
		}
	}

	/// <summary>
	/// Same pattern as TotalMy for enemies: a positive value sets the flag, and the maximum only
	/// grows.
	/// </summary>
	public int TotalEnemy {
		get {
			return totalEnemy;
		}
		set {
			totalEnemy = value;
			if ( value > 0 )
				HasEnemySinceReset = true;

			if ( value > MaxTotalEnemy )
				MaxTotalEnemy = value;
		}
	}

	/// <summary>
	/// Same pattern as TotalMy for allies.
	/// </summary>
	public int TotalAllies {
		get {
			return totalAllies;
		}
		set {
			totalAllies = value;
			if ( value > 0 )
				HasAllySinceReset = true;

			if ( value > MaxTotalAllies )
				MaxTotalAllies = value;
		}
	}

	public GUIStyle Style {
		get { return style; }
	}


	/// <summary>
	/// Twelve prebuilt icon textures for one unit type: own, allied, enemy and empty, each in a
	/// normal and a High form, with bordered forms for own and allied only. The High forms differ
	/// only in the inner image chosen by GetIconTypeImage.
	/// </summary>
	public class SummaryTypeImage {

		public ManyLayerTexture My;
		public ManyLayerTexture MyBordered;
		public ManyLayerTexture Allies;
		public ManyLayerTexture AlliesBordered;
		public ManyLayerTexture Enemy;
		public ManyLayerTexture Empty;
		public ManyLayerTexture MyHigh;
		public ManyLayerTexture MyBorderedHigh;
		public ManyLayerTexture AlliesHigh;
		public ManyLayerTexture AlliesBorderedHigh;
		public ManyLayerTexture EnemyHigh;
		public ManyLayerTexture EmptyHigh;

		/// <summary>
		/// Every texture stacks the same four images, and only the inner image, tint colors and
		/// blend settings change between variants.
		/// </summary>
		public SummaryTypeImage(IGameImage IconImage, IGameImage BorderImage, IGameImage OverlayImage, SummaryIconType IconType) {

			int X = 0;
			int Y = 0;
			// Centers the overlay horizontally about 16 and places it at 32, two pixels lower for
			// size-8 overlays. For example, size 8 gives X = 12 and Y = 34, and size 16 gives X =
			// 8 and Y = 32. With no overlay both stay 0.
			if (OverlayImage != null) {
				X = 16 - (OverlayImage.DesiredImageSize / 2);
				Y = 32 + (OverlayImage.DesiredImageSize == 8 ? 2 : 0);
			}

			Color PlayerColor = ColorMath.YouBlue;
			TextureLayerType MinusZeroLayerType = TextureLayerType.Diffuse;
			bool Image2LayerOnly = false;

			My = ManyLayerTexture.CreateQuadLayerMinusZero(GetIconTypeImage(IconType, true, false, false), IconImage, BorderImage, OverlayImage, PlayerColor, ColorMath.PlanetarySummaryBorder, ColorMath.White, MinusZeroLayerType, TextureLayerType.CopyOver, TextureLayerType.CopyOver, 0.5f, 0, 0, false, Image2LayerOnly, false, X, Y);
			// Identical to My except the border tint, which marks the selected state chosen in
			// RenderSelf.
			MyBordered = ManyLayerTexture.CreateQuadLayerMinusZero(GetIconTypeImage(IconType, true, false, false), IconImage, BorderImage, OverlayImage, PlayerColor, ColorMath.YellowFull, ColorMath.White, MinusZeroLayerType, TextureLayerType.CopyOver, TextureLayerType.CopyOver, 0.5f, 0, 0, false, Image2LayerOnly, false, X, Y);
			Allies = ManyLayerTexture.CreateQuadLayerMinusZero(GetIconTypeImage(IconType, false, false, false), IconImage, BorderImage, OverlayImage, ColorMath.AlliesYellow, ColorMath.PlanetarySummaryBorder, ColorMath.White, MinusZeroLayerType, TextureLayerType.CopyOver, TextureLayerType.CopyOver, 0.5f, 0, 0, false, Image2LayerOnly, false, X, Y);
			AlliesBordered = ManyLayerTexture.CreateQuadLayerMinusZero(GetIconTypeImage(IconType, false, false, false), IconImage, BorderImage, OverlayImage, ColorMath.AlliesYellow, ColorMath.YellowFull, ColorMath.White, MinusZeroLayerType, TextureLayerType.CopyOver, TextureLayerType.CopyOver, 0.5f, 0, 0, false, Image2LayerOnly, false, X, Y);
			Enemy = ManyLayerTexture.CreateQuadLayerMinusZero(GetIconTypeImage(IconType, false, true, false), IconImage, BorderImage, OverlayImage, ColorMath.EnemyRed, ColorMath.PlanetarySummaryBorder, ColorMath.White, MinusZeroLayerType, TextureLayerType.CopyOver, TextureLayerType.CopyOver, 0.5f, 0, 0, false, Image2LayerOnly, false, X, Y);
			// The empty variant tints white and uses CopyOver for the first layer with 0 instead
			// of 0.5 as the first numeric argument. It is shown for a type that has never had
			// units on any side.
			Empty = ManyLayerTexture.CreateQuadLayerMinusZero(GetIconTypeImage(IconType, false, false, false), IconImage, BorderImage, OverlayImage, ColorMath.White, ColorMath.PlanetarySummaryBorder, ColorMath.White, TextureLayerType.CopyOver, TextureLayerType.CopyOver, TextureLayerType.CopyOver, 0, 0, 0, false, Image2LayerOnly, false, X, Y);

			MyHigh = ManyLayerTexture.CreateQuadLayerMinusZero(GetIconTypeImage(IconType, true, false, true), IconImage, BorderImage, OverlayImage, PlayerColor, ColorMath.PlanetarySummaryBorder, ColorMath.White, MinusZeroLayerType, TextureLayerType.CopyOver, TextureLayerType.CopyOver, 0.5f, 0, 0, false, Image2LayerOnly, false, X, Y);
			MyBorderedHigh = ManyLayerTexture.CreateQuadLayerMinusZero(GetIconTypeImage(IconType, true, false, true), IconImage, BorderImage, OverlayImage, PlayerColor, ColorMath.YellowFull, ColorMath.White, MinusZeroLayerType, TextureLayerType.CopyOver, TextureLayerType.CopyOver, 0.5f, 0, 0, false, Image2LayerOnly, false, X, Y);
			AlliesHigh = ManyLayerTexture.CreateQuadLayerMinusZero(GetIconTypeImage(IconType, false, false, true), IconImage, BorderImage, OverlayImage, ColorMath.AlliesYellow, ColorMath.PlanetarySummaryBorder, ColorMath.White, MinusZeroLayerType, TextureLayerType.CopyOver, TextureLayerType.CopyOver, 0.5f, 0, 0, false, Image2LayerOnly, false, X, Y);
			AlliesBorderedHigh = ManyLayerTexture.CreateQuadLayerMinusZero(GetIconTypeImage(IconType, false, false, true), IconImage, BorderImage, OverlayImage, ColorMath.AlliesYellow, ColorMath.YellowFull, ColorMath.White, MinusZeroLayerType, TextureLayerType.CopyOver, TextureLayerType.CopyOver, 0.5f, 0, 0, false, Image2LayerOnly, false, X, Y);
			EnemyHigh = ManyLayerTexture.CreateQuadLayerMinusZero(GetIconTypeImage(IconType, false, true, true), IconImage, BorderImage, OverlayImage, ColorMath.EnemyRed, ColorMath.PlanetarySummaryBorder, ColorMath.White, MinusZeroLayerType, TextureLayerType.CopyOver, TextureLayerType.CopyOver, 0.5f, 0, 0, false, Image2LayerOnly, false, X, Y);
			EmptyHigh = ManyLayerTexture.CreateQuadLayerMinusZero(GetIconTypeImage(IconType, false, false, true), IconImage, BorderImage, OverlayImage, ColorMath.White, ColorMath.PlanetarySummaryBorder, ColorMath.White, TextureLayerType.CopyOver, TextureLayerType.CopyOver, TextureLayerType.CopyOver, 0, 0, 0, false, Image2LayerOnly, false, X, Y);
		}

		/// <summary>
		/// Without highlighting, every side shares one inner image per icon type. With
		/// highlighting, IsMy wins over IsEnemy, and when neither is set the allied image is used,
		/// which also serves the empty variant. An icon type outside the four listed falls back to
		/// the plain inner image.
		/// </summary>
		private GameImage GetIconTypeImage(SummaryIconType IconType, bool IsMy, bool IsEnemy, bool IsHighlighted) {
			switch (IconType) {
				case SummaryIconType.FixedMilitary:
					if (IsHighlighted) {
						if (IsMy)
							return PlanetarySummary.InnerFixedMilitaryMy;
						else if (IsEnemy)
							return PlanetarySummary.InnerFixedMilitaryEnemy;
						else
							return PlanetarySummary.InnerFixedMilitaryAllied;
					} else
						return PlanetarySummary.InnerFixedMilitary;
				case SummaryIconType.FixedNonMilitary:
					if (IsHighlighted) {
						if (IsMy)
							return PlanetarySummary.InnerFixedNonMilitaryMy;
						else if (IsEnemy)
							return PlanetarySummary.InnerFixedNonMilitaryEnemy;
						else
							return PlanetarySummary.InnerFixedNonMilitaryAllied;
					} else
						return PlanetarySummary.InnerFixedNonMilitary;
				case SummaryIconType.MobileMilitary:
					if (IsHighlighted) {
						if (IsMy)
							return PlanetarySummary.InnerMobileMilitaryMy;
						else if (IsEnemy)
							return PlanetarySummary.InnerMobileMilitaryEnemy;
						else
							return PlanetarySummary.InnerMobileMilitaryAllied;
					} else
						return PlanetarySummary.InnerMobileMilitary;
				case SummaryIconType.MobileNonMilitary:
					if (IsHighlighted) {
						if (IsMy)
							return PlanetarySummary.InnerMobileNonMilitaryMy;
						else if (IsEnemy)
							return PlanetarySummary.InnerMobileNonMilitaryEnemy;
						else
							return PlanetarySummary.InnerMobileNonMilitaryAllied;
					} else
						return PlanetarySummary.InnerMobileNonMilitary;
				default:
					return PlanetarySummary.Inner;
			}
		}

	}//class SummaryTypeImage

	/// <summary>
	/// Shared across all summaries and filled lazily in RenderSelf, so each unit type's textures
	/// are built once and reused for the rest of the run.
	/// </summary>
	private static SummaryTypeImage[] typeTextures = new SummaryTypeImage[(int)ForegroundObjectType.Length];

	/// <summary>
	/// Two textures per control group, which differ only in the background tint applied to the
	/// shared inner, background and border images.
	/// </summary>
	public class SummaryGroupImage {

		public ManyLayerTexture ControlGroup;
		public ManyLayerTexture ControlGroupBordered;

		public SummaryGroupImage(int ControlGroupNumber) {

			GameImage BackgroundImage = null;
			GameImage BorderImage = null;
			Color color_player = ColorMath.Black;
			Color color_allies = ColorMath.DarkerGray;
			// Group 10 loads fixed image paths and tints both variants white. Every other number
			// builds the image names from the number, and its two variants use black and dark
			// gray.
			switch (ControlGroupNumber) {
				case 10://cloaked
					BackgroundImage = Game.Instance.GetGameImage("GalaxyView/Cloaked/Icon", TextureWrapMode.Clamp);
					BorderImage = Game.Instance.GetGameImage("GalaxyView/Cloaked/Border", TextureWrapMode.Clamp);
					color_player = ColorMath.White;
					color_allies = ColorMath.White;
					break;
				default:
					BackgroundImage = Game.Instance.GetGameImage("ControlGroup" + ControlGroupNumber + "Icon", TextureWrapMode.Clamp);
					BorderImage = Game.Instance.GetGameImage("ControlGroupIcon" + ControlGroupNumber + "Border", TextureWrapMode.Clamp);
					break;
			}

			ControlGroup = ManyLayerTexture.CreateTriLayerMinusZero(PlanetarySummary.Inner, BackgroundImage, BorderImage, color_player, ColorMath.White, TextureLayerType.CopyOver, TextureLayerType.CopyOver, 0, 0, false, false);
			ControlGroupBordered = ManyLayerTexture.CreateTriLayerMinusZero(PlanetarySummary.Inner, BackgroundImage, BorderImage, color_allies, ColorMath.White, TextureLayerType.CopyOver, TextureLayerType.CopyOver, 0, 0, false, false);
		}
	}//class SummaryGroupImage
	/// <summary>
	/// Eleven entries, indexed directly by ControlGroupNumber, so only group numbers 0 to 10 fit.
	/// </summary>
	private static SummaryGroupImage[] groupTextures = new SummaryGroupImage[11];

	/// <summary>
	/// Draws the icon at a 4-pixel inset from the button corner, then the label text below it.
	/// </summary>
	public void RenderSelf( Rect buttonRect, bool IsEnabled ) {
		if ( this == null || this.GlobalProtoType == null || this.LocalPlayerUnitData == null ) {
			Game.Instance.renderer.DrawGUIImage( PlanetarySummary.Inner, buttonRect.xMin + 4, buttonRect.yMin + 4 );
		} else {
			// Starts highlighted and drops the highlight when the detail window is about to draw
			// this summary or another summary of the same unit type. It is also dropped when every
			// total is zero and no fleet-size guide is showing.
			bool IsHighlighted = true;
			if ( PlanetarySummaryItemDetailWindow.Instance.ShouldBeDrawnNextGUIFrame && PlanetarySummaryItemDetailWindow.Instance.lastRenderedSummaryItem != null ) {
				if ( PlanetarySummaryItemDetailWindow.Instance.lastRenderedSummaryItem == this )
					IsHighlighted = false;
				else if ( PlanetarySummaryItemDetailWindow.Instance.lastRenderedSummaryItem.GlobalProtoType != null && this.GlobalProtoType != null ) {
					if ( PlanetarySummaryItemDetailWindow.Instance.lastRenderedSummaryItem.GlobalProtoType.UnitData.Immutable.Type == this.GlobalProtoType.UnitData.Immutable.Type )
						IsHighlighted = false;
				}
			}

			if ( IsHighlighted && TotalAllies == 0 && TotalEnemy == 0 && TotalMy == 0 && Game.Instance.ShowGuideForMark < 0 )
				IsHighlighted = false;

			#region DrawIcon
			Texture2D icon = null;
			// Any non-negative ControlGroupNumber uses the group texture path, and the per-type
			// path is used only when it stays at -1.
			if ( ControlGroupNumber >= 0 ) {//control group icon
				if ( groupTextures[ControlGroupNumber] == null ) {
					groupTextures[ControlGroupNumber] = new SummaryGroupImage( ControlGroupNumber );
				}

				SummaryGroupImage image = groupTextures[ControlGroupNumber];

				// && binds tighter than ||, so this reads as (own units present and the group
				// selected) or group number 10 or above. Group 10 therefore always gets the
				// bordered texture.
				bool IsFriendlySelected = TotalMy > 0 && Game.Instance.selectedObjControlGroups[ControlGroupNumber] || ControlGroupNumber >= 10;

				if ( IsFriendlySelected )
					icon = image.ControlGroupBordered.FinalTexture;
				else
					icon = image.ControlGroup.FinalTexture;
			} else {//standard fleet icon
				// Builds the type's texture set on first use. The niche image is passed as an
				// overlay only when it is unique to the unit type, and otherwise no overlay is
				// drawn.
				if (typeTextures[(int)GlobalProtoType.UnitData.Immutable.Type] == null)
					typeTextures[(int)GlobalProtoType.UnitData.Immutable.Type] = new SummaryTypeImage(GlobalProtoType.UnitData.Immutable.Animator.FarZoomImageSmall, GlobalProtoType.UnitData.Immutable.Animator.FarZoomBorderImageSmall, LocalPlayerUnitData.Immutable.NicheImageIsUnique ? LocalPlayerUnitData.Immutable.NicheImage : null, LocalPlayerUnitData.Immutable.SummaryIconType);

				SummaryTypeImage image = typeTextures[(int)GlobalProtoType.UnitData.Immutable.Type];
				// The side is chosen from maximum totals, not current ones, in the order own,
				// enemy, allied, then empty. A type that once had own units keeps the own-colored
				// icon even after its current count drops to zero.
				if (MaxTotalMy > 0) {
					bool selected = Game.Instance.selectedObjIconsMy[GlobalProtoType.UnitData.Immutable.GroupIdentifierField];
					if (IsHighlighted) {
						if (selected)
							icon = image.MyBorderedHigh.FinalTexture;
						else
							icon = image.MyHigh.FinalTexture;
					} else {
						if (selected)
							icon = image.MyBordered.FinalTexture;
						else
							icon = image.My.FinalTexture;
					}
				} else if (MaxTotalEnemy > 0) {
					if (IsHighlighted)
						icon = image.EnemyHigh.FinalTexture;
					else
						icon = image.Enemy.FinalTexture;
				} else if (MaxTotalAllies > 0) {
					// Allied selection is tracked separately from own selection, indexed by the
					// same group identifier field.
					bool selected = Game.Instance.selectedObjIconsAllies[GlobalProtoType.UnitData.Immutable.GroupIdentifierField];
					if (IsHighlighted) {
						if (selected)
							icon = image.AlliesBorderedHigh.FinalTexture;
						else
							icon = image.AlliesHigh.FinalTexture;
					} else {
						if (selected)
							icon = image.AlliesBordered.FinalTexture;
						else
							icon = image.Allies.FinalTexture;
					}
				} else {
					if (IsHighlighted)
						icon = image.EmptyHigh.FinalTexture;
					else
						icon = image.Empty.FinalTexture;
				}
			}
			if (icon != null)
				Game.Instance.renderer.DrawGUITexture(icon, buttonRect.xMin + 4, buttonRect.yMin + 4);
			#endregion

			#region DrawMessage
			// The label has three modes: a combat matchup while the comparison key is held over a
			// hovered object, a fleet-size guide string, or the current count of the first nonzero
			// side.
			string message = "";
			Color color;
			bool hasMagnitude = false;
			if ( Game.Instance.ActiveKeyBinds[(int)KeyBind.ShowComparisons] && Game.Instance.objectWithCursorOver != null ) {
				// Control groups, group identifier 10 and summaries without a prototype show no
				// matchup text.
				if ( IsControlGroup || GroupIdentifierNumber == 10 || this.GlobalProtoType == null ) {
					message = "";
					color = ColorMath.White;
				} else {
					// A second key bind switches the comparison basis from cost to durability
					// times offense, both with full modifiers.
					InGameStatsWindow.ReferenceCombatMatchupLineItem matchup = InGameStatsWindow.ReferenceCombatMatchupLineItem.Create( this.GlobalProtoType.UnitData, Game.Instance.objectWithCursorOver.UnitData, Game.Instance.ActiveKeyBinds[(int)KeyBind.ReferenceShipStatsDifferent] ? InGameStatsWindow.ReferenceComparisonType.DurabilityMultipliedByOffenseWithFullModifiers : InGameStatsWindow.ReferenceComparisonType.CostWithFullModifiers );

					message = Language.Current.GetValue( "ReferenceComparisonResultType_" + matchup.ResultType );
					// A magnitude of negative one means none, so the percentage line is added only
					// otherwise, rounded to a whole number. That extra line also shifts the text
					// up when it is drawn.
					if ( matchup.ResultMagnitude != Mat.NegativeOne ) {
						hasMagnitude = true;
						message = message + "\n" + matchup.ResultMagnitude.ToDoubleNonSim().ToString( "0" ) + "%";
					}

					switch ( matchup.ResultType ) {
						case InGameStatsWindow.ReferenceComparisonResultType.Win:
							color = ColorMath.Blue;
							break;
						case InGameStatsWindow.ReferenceComparisonResultType.Loss:
							color = ColorMath.Red;
							break;
						default:
							color = ColorMath.AlliesYellow;
							break;
					}
				}
			} else {
				// ShowGuideForMark is used directly as an index into the level string and color
				// tables, so it must be a valid index whenever it reaches the allied guide value
				// or higher.
				if ( Game.Instance.ShowGuideForMark >= (int)Game.SCREEN_TOOLTIP_FLEET_SIZES.allied_guide && GlobalProtoType != null ) {
					message = ForegroundObject.ShipLevelStrings[Game.Instance.ShowGuideForMark];
					color = ForegroundObject.ShipLevelColors[Game.Instance.ShowGuideForMark];
				} else if ( TotalMy > 0 ) {
					// Unlike the icon, the count uses current totals with thousands separators, so
					// 1234 shows as 1,234.
					message = TotalMy.ToString( "#,##0" );
					color = ColorMath.YouBlue;
				} else if ( TotalEnemy > 0 ) {
					message = TotalEnemy.ToString( "#,##0" );
					color = ColorMath.EnemyRed;
				} else if ( TotalAllies > 0 ) {
					message = TotalAllies.ToString( "#,##0" );
					color = ColorMath.AlliesYellow;
				} else {
					message = "";
					color = ColorMath.White;
				}
			}
			// The text sits 37 pixels below the button's top edge, or 24 when a magnitude line is
			// present, so the second line stays within the same area.
			ZenmevelGUIManager.Instance.DrawTextViaRenderer( new Rect( buttonRect.x + 4, buttonRect.y + 44 - 7 + ( hasMagnitude ? -13 : 0 ), buttonRect.width - 4, buttonRect.height ), message, FontType.TinyBold, true, false, color );
			#endregion
		}
	}

}//class ShipTypeSummary
