// Stands in for the maker's background file and update downloader. This build fetches nothing from
// the network, so no update is ever found or downloaded: the lists stay empty and the counters at 0.
using System.Collections.Generic;

public static class ZenmevelAsyncFile
{
    public static readonly List<string> OfficialUpdates = new List<string>();
    public static readonly List<string> BetaUpdates = new List<string>();
    public static readonly List<string> DownloadedUpdates = new List<string>();

    public static int LoadedUpdateWWWs = 0;
    public static int LoadedUpdateWWWErrors = 0;

    /// <summary>Called once a frame to move pending transfers along; there are none.</summary>
    public static void PerFrame() { }

    /// <summary>Stops all transfers for good (at quit); there are none to stop.</summary>
    public static void ShutdownAllPermanently() { }
}
