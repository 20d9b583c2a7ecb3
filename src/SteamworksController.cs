using Steamworks;

/// <summary>
/// The platform service, when it runs. Without it the game runs on its own settings and
/// profiles.
/// </summary>
public static class SteamworksController
{
    public static bool IsRunning = false;
    // Only the platform's overlay callback could set this; it never fires while not running.
    public static bool IsOverlayActive = false;
    public static string PersonaName = "";
    private static bool hasTriedToInitialize = false;

    // Called from OnEnable and from LoadFirstCriticalData; only the first call tries.
    public static void Initialize() {
        if ( hasTriedToInitialize ) return;
        hasTriedToInitialize = true;
        IsRunning = SteamAPI.Init();
        if ( IsRunning ) PersonaName = SteamFriends.GetPersonaName();
    }

    public static void PerCycleCheck() {
        if ( IsRunning ) SteamAPI.RunCallbacks();
    }

    public static void Shutdown() {
        if ( IsRunning ) SteamAPI.Shutdown();
        IsRunning = false;
    }
}
