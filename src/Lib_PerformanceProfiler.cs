using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Basic job is to give us an API for timing blocks of code in the game of differing types, including internal/external divides.
/// Use this set of classes for timing work on the "AI thread", in game space.
/// </summary>
public class ZenmevelProfilingStopwatchSet_AIThread {
    /// <summary>
    /// This is static, so every set of this class, nested ones included, writes its report into the
    /// same buffer. Reports must not be built from two threads at once.
    /// </summary>
    private readonly static ZenmevelCharacterBuffer tempBuffer = new ZenmevelCharacterBuffer();
            
    /// <summary>
    /// Times one sample name. The underlying Stopwatch resumes on each Start, so elapsed time adds
    /// up every start since the last Reset.
    /// </summary>
    private class ZenmevelProfilingStopwatch {
        private readonly Stopwatch internalStopwatch = new Stopwatch();

        public int TimesStartedSinceReset = 0;

        public void Reset() {
            this.internalStopwatch.Reset();
            TimesStartedSinceReset = 0;
        }
        public void Start() {
            this.internalStopwatch.Start();
            TimesStartedSinceReset++;
        }
        public void Stop() { this.internalStopwatch.Stop(); }
        public long ElapsedTicks { 
            get { return this.internalStopwatch.ElapsedTicks; }
        }
        public long ElapsedMilliseconds {
            get { return this.internalStopwatch.ElapsedMilliseconds; }
        }
    }


    /// <summary>
    /// Maps each sample name to its stopwatch (LeftItem) and to the set holding samples started
    /// while it runs (RightItem). Together these form the nesting tree.
    /// </summary>
    private readonly ZenmevelSparseLookup<string,RefPair<ZenmevelProfilingStopwatch,ZenmevelProfilingStopwatchSet_AIThread>> Samples 
            = ZenmevelSparseLookup<string,RefPair<ZenmevelProfilingStopwatch, ZenmevelProfilingStopwatchSet_AIThread>>.Create();

    /// <summary>
    /// "" means no sample is running at this level, so a sample named "" can't be told apart from
    /// none.
    /// </summary>
    private string CurrentSample = "";
    /// <summary>
    /// Holds names in first-start order since the last clear. It is used both to sort reports and
    /// to decide which samples appear.
    /// </summary>
    private readonly List<string> SamplesEncounteredSinceLastClear = new List<string>();

    private ZenmevelProfilingStopwatchSet_AIThread() {
    }
    public static ZenmevelProfilingStopwatchSet_AIThread Create() {
        return new ZenmevelProfilingStopwatchSet_AIThread();
    }

    public void StartRecordingAgainstSample(string SampleName) {
        // Only one sample runs per level. A start while one is running goes to that sample's child
        // set, recursively, so starting A, then B, then C nests them as A > B > C.
        if (CurrentSample != "") { //if this is true, the current sample has already started.  So that means we want to dig a layer deeper
            if (Samples[CurrentSample].RightItem == null)
                Samples[CurrentSample].RightItem = ZenmevelProfilingStopwatchSet_AIThread.Create();
            Samples[CurrentSample].RightItem.StartRecordingAgainstSample(SampleName);
        } else { 
            if (Samples[SampleName] == null)
                Samples[SampleName] = RefPair<ZenmevelProfilingStopwatch, ZenmevelProfilingStopwatchSet_AIThread>.Create(new ZenmevelProfilingStopwatch(), null);

            Samples[SampleName].LeftItem.Start();
            CurrentSample = SampleName;
            if (!SamplesEncounteredSinceLastClear.Contains(SampleName))
                SamplesEncounteredSinceLastClear.Add(SampleName);
        }
    }

    public void StopRecordingAgainstCurrentSample(string SampleName) {
        // Walks down to the deepest level that has a running sample, so only the innermost open
        // sample can be stopped.
        if ((Samples[CurrentSample].RightItem) != null && Samples[CurrentSample].RightItem.CurrentSample != "") { //if this is true, the current sample has already started, so dig a layer deeper
            Samples[CurrentSample].RightItem.StopRecordingAgainstCurrentSample(SampleName);
        } else {
            // Stops have to come in the reverse order of starts. On a mismatch, every timing in
            // this set and its children is discarded before the throw.
            if (CurrentSample != SampleName) {
                //if we've gotten out of order, we can't keep going, because then the samples will be hosed
                DiscardSamples();
                throw new Exception("ZenmevelProfilingStopwatchSet.StopRecordingAgainstCurrentSample: tried to stop sample \""
                        + SampleName + "\" but CurrentSample is \"" + CurrentSample + "\"");
            }
            Samples[SampleName].LeftItem.Stop();
            CurrentSample = "";
        }
    }
    /// <summary>
    /// Rows are tab-separated: the name indented by one '*' per nesting level, total ms, start
    /// count, and average ms rounded to a whole number. For example, 120 ms over 4 starts gives
    /// "Path\t120\t4\t30".
    /// </summary>
    public string GetSamplesAsString(bool SortByMagnitudeDescending, int OmitIfFewerThanThisManyMilliseconds, bool ClearSamples) {
        tempBuffer.Clear(); //safe, as long as we never had an error last time
        GetSamplesAsString_Inner(tempBuffer, SortByMagnitudeDescending, OmitIfFewerThanThisManyMilliseconds, ClearSamples, 0);
        string toReturn = tempBuffer.ToString();
        tempBuffer.Clear();
        return toReturn;
    }
    private void GetSamplesAsString_Inner(ZenmevelCharacterBuffer Buffer, bool SortByMagnitudeDescending, int OmitIfFewerThanThisManyMilliseconds, bool ClearSamples, int Depth) {

        if (SortByMagnitudeDescending) {
            // Largest total first. Ticks are used rather than milliseconds, so differences under a
            // millisecond still order the rows.
            this.Samples.Sort((Left, Right) => { 
                return Right.Value.LeftItem.ElapsedTicks.CompareTo(Left.Value.LeftItem.ElapsedTicks);
            });
        } else {
            this.Samples.Sort((Left, Right) => {
                // First-started first. Names not seen since the last clear get index -1 and sort
                // to the front, but the filter below leaves them out.
                return SamplesEncounteredSinceLastClear.IndexOf(Left.Key).CompareTo(SamplesEncounteredSinceLastClear.IndexOf(Right.Key));
            });
        }

        ZenmevelSparseLookupPair<string,RefPair<ZenmevelProfilingStopwatch,ZenmevelProfilingStopwatchSet_AIThread>> currentPair;
        for (int i = 0; i < this.Samples.GetPairCount();i++) {
            currentPair = this.Samples.GetPairByIndex(i);
            // A name in the encountered list was started since its last reset, so the start count
            // here is at least 1 and the average never divides by zero.
            if ((currentPair.Value.LeftItem.ElapsedMilliseconds >= OmitIfFewerThanThisManyMilliseconds) && SamplesEncounteredSinceLastClear.Contains(currentPair.Key)) {
                //write it to the buffer, along with everything else
                for (int d = 0; d < Depth; d++)
                    Buffer.Add("*");
                if (Depth > 0)
                    Buffer.Add(" ");
                Buffer.Add(currentPair.Key);
                Buffer.Add('\t');
                Buffer.Add(currentPair.Value.LeftItem.ElapsedMilliseconds.ToString());
                Buffer.Add('\t');
                Buffer.Add(currentPair.Value.LeftItem.TimesStartedSinceReset);
                Buffer.Add('\t');
                Buffer.Add(( ((double)currentPair.Value.LeftItem.ElapsedMilliseconds) / ((double) currentPair.Value.LeftItem.TimesStartedSinceReset)).ToString("0"));
                Buffer.Add(Environment.NewLine);
                //and let's do any sub samples with recursion, too
                if (currentPair.Value.RightItem != null)
                    currentPair.Value.RightItem.GetSamplesAsString_Inner(Buffer, SortByMagnitudeDescending, OmitIfFewerThanThisManyMilliseconds, ClearSamples, Depth+1);
            }
            // Children of a row that is left out are not visited, so their timings and encountered
            // list carry over to a later report.
            if (ClearSamples) //clear the sample even if it wasn't going to show in the log
                currentPair.Value.LeftItem.Reset();
        }
        if (ClearSamples)//clear the samples encountered even if it wasn't going to show in the log
            SamplesEncounteredSinceLastClear.Clear();
    }

    /// <summary>
    /// Resets every stopwatch at every depth and empties the encountered lists. CurrentSample is
    /// left as it is.
    /// </summary>
    public void DiscardSamples() {
        ZenmevelSparseLookupPair<string, RefPair<ZenmevelProfilingStopwatch, ZenmevelProfilingStopwatchSet_AIThread>> currentPair;
        for (int i = 0; i < this.Samples.GetPairCount(); i++) {
            currentPair = this.Samples.GetPairByIndex(i);
            if (currentPair.Value.RightItem != null)
                currentPair.Value.RightItem.DiscardSamples();
            currentPair.Value.LeftItem.Reset();
            SamplesEncounteredSinceLastClear.Clear();
        }
    }




}



/// <summary>
/// Basic job is to give us an API for timing blocks of code in the game of differing types, including internal/external divides.
/// Use this set of classes for timing work on the main Unity thread, in game space; samples are also reported to the Unity profiler.
/// </summary>
public class ZenmevelProfilingStopwatchSet_MainThread {
    /// <summary>
    /// Shared by every set of this class, nested ones included, as in the AI-thread version.
    /// </summary>
    private readonly static ZenmevelCharacterBuffer tempBuffer = new ZenmevelCharacterBuffer();

    private class ZenmevelProfilingStopwatch {
        private readonly Stopwatch internalStopwatch = new Stopwatch();

        public int TimesStartedSinceReset = 0;

        public void Reset() {
            this.internalStopwatch.Reset();
            TimesStartedSinceReset = 0;
        }
        public void Start() {
            this.internalStopwatch.Start();
            TimesStartedSinceReset++;
        }
        public void Stop() { this.internalStopwatch.Stop(); }
        public long ElapsedTicks {
            get { return this.internalStopwatch.ElapsedTicks; }
        }
        public long ElapsedMilliseconds {
            get { return this.internalStopwatch.ElapsedMilliseconds; }
        }
    }


    private readonly ZenmevelSparseLookup<string, RefPair<ZenmevelProfilingStopwatch, ZenmevelProfilingStopwatchSet_MainThread>> Samples
            = ZenmevelSparseLookup<string, RefPair<ZenmevelProfilingStopwatch, ZenmevelProfilingStopwatchSet_MainThread>>.Create();

    private string CurrentSample = "";
    private readonly List<string> SamplesEncounteredSinceLastClear = new List<string>();
    /// <summary>
    /// Each started sample is also opened in the Unity profiler. Unity samples must be closed in
    /// reverse order, which the nesting rules here already require.
    /// </summary>
    private readonly bool LogInUnityToo = true;

    private ZenmevelProfilingStopwatchSet_MainThread() {
    }
    public static ZenmevelProfilingStopwatchSet_MainThread Create() {
        return new ZenmevelProfilingStopwatchSet_MainThread();
    }

    public void StartRecordingAgainstSample(string SampleName) {
        if (CurrentSample != "") { //if this is true, the current sample has already started.  So that means we want to dig a layer deeper
            if (Samples[CurrentSample].RightItem == null)
                Samples[CurrentSample].RightItem = ZenmevelProfilingStopwatchSet_MainThread.Create();
            Samples[CurrentSample].RightItem.StartRecordingAgainstSample(SampleName);
        } else {
            if (Samples[SampleName] == null)
                Samples[SampleName] = RefPair<ZenmevelProfilingStopwatch, ZenmevelProfilingStopwatchSet_MainThread>.Create(new ZenmevelProfilingStopwatch(), null);

            // Opened alongside the stopwatch and closed alongside it in Stop, so Unity's nesting
            // matches this set's.
            if (LogInUnityToo)
                UnityEngine.Profiler.BeginSample(SampleName);
            Samples[SampleName].LeftItem.Start();
            CurrentSample = SampleName;
            if (!SamplesEncounteredSinceLastClear.Contains(SampleName))
                SamplesEncounteredSinceLastClear.Add(SampleName);
        }
    }

    public void StopRecordingAgainstCurrentSample(string SampleName) {
        if ((Samples[CurrentSample].RightItem) != null && Samples[CurrentSample].RightItem.CurrentSample != "") { //if this is true, the current sample has already started, so dig a layer deeper
            Samples[CurrentSample].RightItem.StopRecordingAgainstCurrentSample(SampleName);
        } else {
            if (CurrentSample != SampleName) {
                //if we've gotten out of order, we can't keep going, because then the samples will be hosed
                DiscardSamples();
                throw new Exception("ZenmevelProfilingStopwatchSet_MainThread.StopRecordingAgainstCurrentSample: tried to stop sample \""
                        + SampleName + "\" but CurrentSample is \"" + CurrentSample + "\"");
            }
            if (LogInUnityToo)
                UnityEngine.Profiler.EndSample();
            Samples[SampleName].LeftItem.Stop();
            CurrentSample = "";
        }
    }
    public string GetSamplesAsString(bool SortByMagnitudeDescending, int OmitIfFewerThanThisManyMilliseconds, bool ClearSamples) {
        tempBuffer.Clear(); //safe, as long as we never had an error last time
        GetSamplesAsString_Inner(tempBuffer, SortByMagnitudeDescending, OmitIfFewerThanThisManyMilliseconds, ClearSamples, 0);
        string toReturn = tempBuffer.ToString();
        tempBuffer.Clear();
        return toReturn;
    }
    private void GetSamplesAsString_Inner(ZenmevelCharacterBuffer Buffer, bool SortByMagnitudeDescending, int OmitIfFewerThanThisManyMilliseconds, bool ClearSamples, int Depth) {

        if (SortByMagnitudeDescending) {
            this.Samples.Sort((Left, Right) => {
                return Right.Value.LeftItem.ElapsedTicks.CompareTo(Left.Value.LeftItem.ElapsedTicks);
            });
        } else {
            this.Samples.Sort((Left, Right) => {
                return SamplesEncounteredSinceLastClear.IndexOf(Left.Key).CompareTo(SamplesEncounteredSinceLastClear.IndexOf(Right.Key));
            });
        }

        ZenmevelSparseLookupPair<string, RefPair<ZenmevelProfilingStopwatch, ZenmevelProfilingStopwatchSet_MainThread>> currentPair;
        for (int i = 0; i < this.Samples.GetPairCount(); i++) {
            currentPair = this.Samples.GetPairByIndex(i);
            if ((currentPair.Value.LeftItem.ElapsedMilliseconds >= OmitIfFewerThanThisManyMilliseconds) && SamplesEncounteredSinceLastClear.Contains(currentPair.Key)) {
                //write it to the buffer, along with everything else
                for (int d = 0; d < Depth; d++)
                    Buffer.Add("*");
                if (Depth > 0)
                    Buffer.Add(" ");
                Buffer.Add(currentPair.Key);
                Buffer.Add('\t');
                Buffer.Add(currentPair.Value.LeftItem.ElapsedMilliseconds.ToString());
                Buffer.Add('\t');
                Buffer.Add(currentPair.Value.LeftItem.TimesStartedSinceReset);
                Buffer.Add('\t');
                Buffer.Add(((double)currentPair.Value.LeftItem.ElapsedMilliseconds / (double)currentPair.Value.LeftItem.TimesStartedSinceReset).ToString("0"));
                Buffer.Add(Environment.NewLine);
                //and let's do any sub samples with recursion, too
                if (currentPair.Value.RightItem != null)
                    currentPair.Value.RightItem.GetSamplesAsString_Inner(Buffer, SortByMagnitudeDescending, OmitIfFewerThanThisManyMilliseconds, ClearSamples, Depth + 1);
            }
            if (ClearSamples) //clear the sample even if it wasn't going to show in the log
                currentPair.Value.LeftItem.Reset();
        }
        if (ClearSamples)//clear the samples encountered even if it wasn't going to show in the log
            SamplesEncounteredSinceLastClear.Clear();
    }

    public void DiscardSamples() {
        ZenmevelSparseLookupPair<string, RefPair<ZenmevelProfilingStopwatch, ZenmevelProfilingStopwatchSet_MainThread>> currentPair;
        for (int i = 0; i < this.Samples.GetPairCount(); i++) {
            currentPair = this.Samples.GetPairByIndex(i);
            if (currentPair.Value.RightItem != null)
                currentPair.Value.RightItem.DiscardSamples();
            currentPair.Value.LeftItem.Reset();
            SamplesEncounteredSinceLastClear.Clear();
        }
    }




}
