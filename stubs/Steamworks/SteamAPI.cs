// Stands in for the platform service's client library (namespace Steamworks). The service is never
// running here: Init fails and nobody is signed in.
namespace Steamworks
{
    public static class SteamAPI
    {
        /// <summary>Always false: there is no platform client to connect to.</summary>
        public static bool Init() { return false; }
        public static void RunCallbacks() { }
        public static void Shutdown() { }
    }

    public static class SteamFriends
    {
        /// <summary>No one is signed in, so there is no name.</summary>
        public static string GetPersonaName() { return ""; }
    }
}
