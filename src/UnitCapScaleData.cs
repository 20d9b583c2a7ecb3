using System.Collections.Generic;

/// <summary>
/// Lobby entry and AI population limits for one unit cap scale. Name and description come from the
/// language table under "UnitCapScaleType_Name_" and "UnitCapScaleType_Desc_" followed by the enum
/// name. The unit statistics themselves are scaled per type in ForegroundUnitTypeImmutable; the AI
/// limits here are the same for every scale. The "2x" limits are twice the plain ones.
/// </summary>
public class UnitCapScaleData
{
    public readonly UnitCapScaleType Type;
    public readonly string Text;
    public readonly string Description;

    public readonly FInt AIShipCountScale = Mat.One;
    public readonly FInt AIShipCapAbnormalScale = Mat.One;
    /// <summary>Guarded AI ships allowed per guard post or command station.</summary>
    public readonly int AIShipCapPerPost = 10;
    public readonly int AIShipCapMinimum = 20;
    public readonly int AIShipCapMaxNormal = 200;
    public readonly int AIShipCapMaxCoreOrHome = 400;
    public readonly int AIShipCapMaxNormal2x = 400;
    public readonly int AIShipCapMaxCoreOrHome2x = 800;
    /// <summary>Ships in one wave beyond this many arrive by carrier.</summary>
    public readonly int WaveFleetShipOverflow = 100;

    public readonly int BarracksMin = 1;
    public readonly int BarracksMax = 100;
    public readonly int BarracksCheckFloor = 1;
    public readonly int BarracksColdStorageFloor = 100;

    public readonly int MaxColdStorageCountNormalBase = 200;
    public readonly int MaxColdStorageCountNormal5 = 200;
    public readonly int MaxColdStorageCountNormal6 = 200;
    public readonly int MaxColdStorageCountNormal7 = 200;
    public readonly int MaxColdStorageCountNormal8 = 200;
    public readonly int MaxColdStorageCountNormal9 = 200;
    public readonly int MaxColdStorageCountNormal10 = 200;
    public readonly int MaxColdStorageCountHomeCoreBase = 400;
    public readonly int MaxColdStorageCountHomeCore5 = 400;
    public readonly int MaxColdStorageCountHomeCore6 = 400;
    public readonly int MaxColdStorageCountHomeCore7 = 400;
    public readonly int MaxColdStorageCountHomeCore8 = 400;
    public readonly int MaxColdStorageCountHomeCore9 = 400;
    public readonly int MaxColdStorageCountHomeCore10 = 400;

    public const UnitCapScaleType Default = UnitCapScaleType.Normal;
    public const UnitCapScaleType LargestOrdinal = UnitCapScaleType.High;
    public static UnitCapScaleData DefaultData;
    public static readonly UnitCapScaleData[] Dictionary = new UnitCapScaleData[(int)LargestOrdinal + 1];
    public static readonly List<UnitCapScaleData> List = new List<UnitCapScaleData>();

    private UnitCapScaleData(UnitCapScaleType Type)
    {
        this.Type = Type;
        this.Text = Language.Current.GetValue("UnitCapScaleType_Name_" + Type);
        this.Description = Language.Current.GetValue("UnitCapScaleType_Desc_" + Type);
    }

    public static void Initialize()
    {
        if (List.Count > 0)
            return;
        for (int i = 0; i < Dictionary.Length; i++)
        {
            Dictionary[i] = new UnitCapScaleData((UnitCapScaleType)i);
            List.Add(Dictionary[i]);
        }
        DefaultData = Dictionary[(int)Default];
    }
}
