/*
 * Holds the static lookup tables, image slots and working lists that every ForegroundObject
 * shares, plus two nested helper classes. Because the fields are static, one copy serves all
 * instances, so anything a method leaves in a shared list is still there for the next caller.
 * ControlGroupTracker keeps ten per-object flags in step with the owning player's
 * HumanControlGroups lists. LoadedForegroundObjectData carries object numbers, arrays and a planet
 * gathered while loading, and ClearHeapReferences drops its array and planet references.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Steamworks;

public partial class ForegroundObject {
	/// <summary>
	/// ShipLevelStringLookups, ShipLevelStrings and ShipLevelColors are parallel six-entry arrays
	/// indexed by ship level 0 through 5; level 0 has an empty lookup key and the label "-", so a
	/// level above 5 indexes past the end.
	/// </summary>
	public static readonly string[] ShipLevelStringLookups = new string[] { "", "MarkIShips", "MarkIIShips", "MarkIIIShips", "MarkIVShips", "MarkVShips" };
	public static readonly string[] ShipLevelStrings = new string[] { "-", "I", "II", "III", "IV", "V" };
	public static readonly Color[] ShipLevelColors = new Color[] { ColorMath.DarkSlateGray, ColorMath.DarkSlateBlue, ColorMath.DarkOliveGreen, ColorMath.DarkRed, ColorMath.Crimson, ColorMath.DarkMagenta };
	public static GameImage[] ShipLevelImages = null;
	public readonly static List<GameImage> ShipLevelImagesToDraw = new List<GameImage>();
	public static GameImage[] ControlGroupImages = null;
	/// <summary>
	/// One animator slot per ForegroundObjectType; the enum's Length member sizes the array, so the
	/// cast value of any type below Length is a valid index.
	/// </summary>
	public static readonly ForegroundObjectAnimator[] TypeAnimators = new ForegroundObjectAnimator[(int)ForegroundObjectType.Length];
	public static readonly List<FarZoomIcon> AllFarZoomIcons = new List<FarZoomIcon>();
	public static readonly Dictionary<Color, FarZoomIcon[]> ColorTypeFarZoomIcons = new Dictionary<Color, FarZoomIcon[]>();
	public static GameImage StrongForceFieldImage = null, WeakForceFieldImage = null, CounterShotImage = null, EngineeringRangeImage = null, ShipBasedForceFieldImage = null, TemporaryInvincibilityForceFieldImage = null,
		BeamRepairImage = null, BeamRepairFailureImage = null, BeamTractorImage = null, BeamTachyonImage = null, BeamCloakingBoostImage = null, BeamShieldBoostImage = null, BeamMunitionsBoostImage = null, BeamWeaponImage = null,
		BeamWeaponIImage = null, BeamWeaponIIImage = null, BeamWeaponIIIImage = null, BeamWeaponIVImage = null, BeamWeaponVImage = null;
	private static readonly bool[] staticTemp_HasPlayerReceivedExperienceForThis = new bool[10];

	//used in logging when a carrier is deployed
	private static ZenmevelCharacterBuffer logStatic_CarrierOrBarracksDeploy = new ZenmevelCharacterBuffer();
	private static ZenmevelSparseLookup<ForegroundObjectType, int> static_CarrierOrBarracksDeploy_InputCounts = ZenmevelSparseLookup<ForegroundObjectType, int>.Create();

	public static readonly List<ForegroundObject> tempStatic_SplashDamageForcefieldList = new List<ForegroundObject>();
	public static readonly List<ForegroundObject> tempStatic_SplashDamageTargetList = new List<ForegroundObject>();

	//for massive AOE callup
	private readonly static List<ForegroundObject> staticTempUseList_PossibleAOETargets = new List<ForegroundObject>();

	//for ForceFields
	private readonly static List<ForegroundObject> staticTempUseList_WorkingHitForcefields = new List<ForegroundObject>();

	//private state
	private static readonly List<ForegroundObject> workingUnits = new List<ForegroundObject>();
	private static ForegroundObject[] workingPlayerHasThisFoldoutOnThisPlanet = new ForegroundObject[10];
	/// <summary>
	/// Seeded with 0, so it yields the same sequence every run unless something reseeds it.
	/// </summary>
	private static MersenneTwister workingPerUnitRandom = new MersenneTwister( 0 );
	public static List<ForegroundObject> temp_EligibleSpawnTargets = new List<ForegroundObject>();
	/// <summary>
	/// Mirrors an object's membership in ten control groups and keeps the player's
	/// HumanControlGroups lists in step with it.
	/// </summary>
	public class ControlGroupTracker {
		private ForegroundObject Parent;
		/// <summary>
		/// One flag per control group, indexed 0 through 9.
		/// </summary>
		private bool[] controlGroup = new bool[10];
		public ControlGroupTracker(ForegroundObject Parent) {
			this.Parent = Parent;
			// A new bool array already starts all false, so this loop only restates that state.
			for (int i = 0; i<10; i++) controlGroup[i] = false;
		}
		/// <summary>
		/// Read-only view of a flag; an index outside 0 to 9 throws.
		/// </summary>
		public bool this[int index] {
			get {
				return controlGroup[index];
			}
		}
		/// <summary>
		/// A negative index clears every flag without touching the player's lists. Setting a flag
		/// to the value it already holds returns early, so the list is not touched. Otherwise the
		/// flag changes first, and then Parent is added to or removed from the player's list for
		/// that index.
		/// </summary>
		public void Set(int index, bool value, bool ShouldAddRemoveFromList) {
			try {
				if (index < 0) {
					for (int i = 0; i<10; i++) controlGroup[i] = false;
					return;
				}
				if ( controlGroup[index] == value ) return; //don't set it again, just return
				controlGroup[index] = value;
				List<ForegroundObject> myList = Parent.UnitData.Player.HumanControlGroups[index];
				if ( controlGroup[index] ) {
					// The Contains checks keep Parent in the list at most once and make removal a
					// no-op when it is absent.
					if ( !myList.Contains(Parent) ) myList.Add(Parent);
				} else {
					if ( myList.Contains(Parent) ) myList.Remove(Parent);
				}
			} catch {
				// Any failure, such as an index of 10 or more or a missing UnitData or Player, is
				// replaced by this exception, which names only the index and does not attach the
				// original exception.
				throw new System.Exception("Could not set control group " + index);
			}
		}
	}
	private static readonly List<ForegroundObject> sameDestinationObjects = new List<ForegroundObject>();
	private static readonly List<ForegroundObject> sameDestinationSet = new List<ForegroundObject>();
	private static readonly int[] sameDestinationLastX = new int[361];
	private static readonly int[] sameDestinationLastY = new int[361];
	private static List<ZenmevelPoint> tempStatic_WrathLanceBeamPoints = new List<ZenmevelPoint>();
	private readonly static List<ForegroundObject> objectsToRecheck = new List<ForegroundObject>();
	private readonly static List<ForegroundObject> objectsToMakeMove = new List<ForegroundObject>();
	private readonly static List<ForegroundObject> tempList_TryFindCloakingBoostTargets = new List<ForegroundObject>();
	private readonly static List<ForegroundObject> tempSortingTargetList = new List<ForegroundObject>();
	/// <summary>
	/// Has no comparison of its own: SortSourceIntoDestOfMaxSize sets one before each use.
	/// </summary>
	private readonly static ZenmevelComparer<ForegroundObject> tempComparer = new ZenmevelComparer<ForegroundObject>( null );
	private readonly static List<Planet> ProcessMinorFactionNeinzulEnclaveMainThreadLogic_tempPlanetList = new List<Planet>();
	private readonly static List<Planet> TryToFindHumanCommandStationToChase_tempList = new List<Planet>();

	public static List<RangeData> firingRanges = new List<RangeData>();
	public static List<RangeData> firingRangesFilled = new List<RangeData>();
	private static int SkippedFiringRanges=0;
	private static int FiringRangeCutoff=5;
	public static List<RangeData> counterRanges = new List<RangeData>();
	public static List<RangeData> counterRangesFilled = new List<RangeData>();
	private static int SkippedCounterRanges=0;
	private static int CounterRangeCutoff=5;

	private readonly static List<ForegroundObject> tempStatic_eligibleSabotageTargets = new List<ForegroundObject>();

	public static readonly List<ForegroundObject> ObjectsShotSoFarInCycle = new List<ForegroundObject>();

	/// <summary>
	/// Holds references read while loading an object; every object number starts at -1, and the
	/// arrays, commands and planet start at null.
	/// </summary>
	public class LoadedForegroundObjectData {
		public int LoadedObjectToKillNumber = -1;
		public int LoadedObjectToAssistNumber = -1;
		public int LoadedGuardingObjectNumber = -1;
		public bool LoadedGuardingIsObjectCoordinator = false;
		public int LoadedObjectToTransportNumber = -1;
		public int[] LoadedTractorBeamObjects = null;
		public UnitCommand[] LoadedUnitCommands = null;
		public int[] LoadedTransportObjects = null;
		public Planet LoadedPlanet = null;
		public int LoadedTargetOfGalaxyWideChaseFGObjectNumber = -1;
		public int[] LoadingState_ShipAttachmentPointToFGObjectMappings = null;
		/// <summary>
		/// Nulls each UnitCommand slot before dropping the array, then drops the other arrays and
		/// the planet. The int object numbers and the bool keep their values.
		/// </summary>
		public void ClearHeapReferences() {
			if ( LoadedUnitCommands != null ) {
				// Clearing the slots one by one means any other holder of this same array also
				// sees nulls, not live commands.
				for (int i=0;i<LoadedUnitCommands.Length;i++) LoadedUnitCommands[i] = null;
				LoadedUnitCommands = null;
			}
			LoadedTractorBeamObjects = null; //is just int, small amount
			LoadedTransportObjects = null; //also int
			LoadedPlanet = null; //need to null this out
			LoadingState_ShipAttachmentPointToFGObjectMappings = null;
		}
	}

	/// <summary>
	/// Thirty-eight camouflage image slots, all null until assigned.
	/// </summary>
	private static readonly GameImage[] CamouflageImages = new GameImage[38];
}
