using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class LobbyScriptsTests
{
    private const string ScriptsFolder = "RuntimeData/Logic/LobbySetupScripts/";

    private static string ReadNewLogText( string File, long From )
    {
        if ( !System.IO.File.Exists( File ) ) return "";
        string text = System.IO.File.ReadAllText( File );
        return From < text.Length ? text.Substring( (int)From ) : "";
    }

    private static long LogLength( string File )
    {
        return System.IO.File.Exists( File ) ? new FileInfo( File ).Length : 0;
    }

    /// <summary>
    /// In a hosted lobby the shipped script is listed and, once chosen, declares and changes its
    /// variable, tests it, and sets the lobby's planets, map style and seed, and the galaxy's
    /// seed. Malformed scripts are reported in the log and left out of the list.
    /// </summary>
    [Fact]
    public void ShippedLobbyScriptSetsTheLobbyAndMalformedOnesAreReported()
    {
        GameRun.Run( "wait 300\n", 300 );
        GameSettings settings = Game.Instance.GameSettings;
        int planets = settings.LastNumberOfPlanets, seed = settings.LastMapSeed;
        MapStyle style = settings.LastMapStyle;
        settings.LastNumberOfPlanets = 80;
        settings.LastMapStyle = MapStyle.Realistic;
        settings.LastMapSeed = 777;
        settings.SaveToDisk();
        // One script names a parameter the operation does not take, one has no operations node.
        File.WriteAllText( ScriptsFolder + "BrokenParameter.xml", "<LobbySetupScript Name=\"Broken parameter\" GrammarVersion=\"2\"><LobbySetupScriptOperations>\n SetNumberOfPlanets(\"forty\");\n</LobbySetupScriptOperations></LobbySetupScript>" );
        File.WriteAllText( ScriptsFolder + "BrokenNoOperations.xml", "<LobbySetupScript Name=\"Broken no operations\" GrammarVersion=\"2\"/>" );
        long mainLog = LogLength( "ZenmevelDebugLog.log" ), scriptLog = LogLength( "LobbySetupScriptLog.log" );
        string screen;
        try
        {
            screen = GameRun.Run( "wait 300\nclick MainMen_btnHost\nwait 5\nscreen\nclick NoneSelected\nwait 2\nscreen\nclick Small simple galaxy\nwait 20\nscreen\nclick Exit\nwait 5\n", 700 );
        }
        finally
        {
            File.Delete( ScriptsFolder + "BrokenParameter.xml" );
            File.Delete( ScriptsFolder + "BrokenNoOperations.xml" );
        }
        try
        {
            string[] screens = screen.Split( "screen (" );
            Assert.Contains( "] 80\n", screens[1] );
            Assert.Contains( "] 777\n", screens[1] );
            // The open list: the "none" entry once, the shipped script, neither broken one.
            Assert.Equal( 2, Regex.Matches( screens[2], "NoneSelected" ).Count );
            Assert.Contains( "Small simple galaxy", screens[2] );
            Assert.DoesNotContain( "Broken", screens[2] );
            Assert.Contains( "] 20\n", screens[3] );
            Assert.Contains( "MapStyle_Simple", screens[3] );
            Assert.Contains( "] 4242\n", screens[3] );
            Assert.Equal( 20, LobbyOptions.Instance.NumberOfPlanetsSelect.GetSelectedItem() );
            Assert.Equal( MapStyle.Simple, LobbyOptions.Instance.MapStyleSelect.GetSelectedItem().Style );
            Assert.Equal( 4242, Game.Instance.MapRandomSeed );

            string scriptText = ReadNewLogText( "LobbySetupScriptLog.log", scriptLog );
            Assert.Contains( "Declared int variable 'planets' = 0", scriptText );
            Assert.Contains( "Changed int variable 'planets' : 10 => 20", scriptText );
            string mainText = ReadNewLogText( "ZenmevelDebugLog.log", mainLog );
            Assert.Contains( "operation 'SetNumberOfPlanets' cannot accept a string literal as parameter 1", mainText );
            Assert.Contains( "BrokenNoOperations.xml, requires exactly 1 LobbySetupScriptOperations child node; found 0", mainText );
        }
        finally
        {
            settings = GameSettings.LoadFromDisk();
            settings.LastNumberOfPlanets = planets;
            settings.LastMapStyle = style;
            settings.LastMapSeed = seed;
            settings.SaveToDisk();
        }
    }
}
