// Stands in for the maker's web service client. This build calls no web service; its request
// counters stay at 0.
public static class ZenmevelWebServices
{
    public static int LoadedWebServiceWWWs = 0;
    public static int LoadedWebServiceWWWErrors = 0;
}
