using System.Collections.Generic;

/// <summary>
/// Simulation timing for one performance mode: how many simulation cycles make a game second and a
/// network turn, and the per-cycle figures derived from that. Unit speeds and rotation speeds are
/// given per frame at 20 frames a second, so ComparisonToFPS20 and MoveSpeedTable turn them into
/// per-cycle amounts. Name and description come from the language table under
/// "PerformanceMode_Name_" and "PerformanceMode_Desc_" followed by the enum name.
/// </summary>
public class PerformanceModeData
{
    public readonly PerformanceMode Mode;
    public readonly string Text;
    public readonly string Description;

    public readonly int CyclesPerSecond;
    public readonly int BaseCyclesPerTurn = 2;
    public readonly float TargetTiming;
    public readonly int TargetFramerate = 60;
    public readonly FInt PercentOfSecondPerFrame;
    public readonly FInt ComparisonToFPS20;
    /// <summary>Alpha (0 to 255) gained or lost per cycle, so a fade takes one game second.</summary>
    public readonly int FadeInSpeedPerFrame;
    /// <summary>Distance moved per cycle for each speed; speeds above 1400 come only from boosts and combat styles.</summary>
    public readonly int[] MoveSpeedTable = new int[20000];

    /// <summary>Game time as a percentage of real time over the last cycle, 100 when on schedule.</summary>
    public float currentRunScale = 100f;
    private readonly System.Diagnostics.Stopwatch cycleStopwatch = new System.Diagnostics.Stopwatch();

    public const PerformanceMode Default = PerformanceMode.Normal;
    public static PerformanceModeData DefaultData;
    public static readonly PerformanceModeData[] Dictionary = new PerformanceModeData[(int)PerformanceMode.Normal + 1];
    public static readonly List<PerformanceModeData> List = new List<PerformanceModeData>();

    private PerformanceModeData(PerformanceMode Mode, int CyclesPerSecond)
    {
        this.Mode = Mode;
        this.Text = Language.Current.GetValue("PerformanceMode_Name_" + Mode);
        this.Description = Language.Current.GetValue("PerformanceMode_Desc_" + Mode);
        this.CyclesPerSecond = CyclesPerSecond;
        this.TargetTiming = 1f / CyclesPerSecond;
        this.PercentOfSecondPerFrame = Mat.One / (FInt)CyclesPerSecond;
        this.ComparisonToFPS20 = (FInt)20 / (FInt)CyclesPerSecond;
        this.FadeInSpeedPerFrame = 255 / CyclesPerSecond;
        for (int i = 0; i < this.MoveSpeedTable.Length; i++)
            this.MoveSpeedTable[i] = i * 20 / CyclesPerSecond;
    }

    public static void Initialize()
    {
        if (List.Count > 0)
            return;
        Dictionary[(int)PerformanceMode.Normal] = new PerformanceModeData(PerformanceMode.Normal, 10);
        List.Add(Dictionary[(int)PerformanceMode.Normal]);
        DefaultData = Dictionary[(int)Default];
    }

    /// <summary>
    /// Called once per simulation cycle; measures the real time since the last call against
    /// TargetTiming.
    /// </summary>
    public void UpdateTimesPerFrame()
    {
        if (this.cycleStopwatch.IsRunning)
        {
            double elapsed = this.cycleStopwatch.Elapsed.TotalSeconds;
            if (elapsed > 0)
                this.currentRunScale = (float)(this.TargetTiming / elapsed * 100);
        }
        this.cycleStopwatch.Reset();
        this.cycleStopwatch.Start();
    }
}
