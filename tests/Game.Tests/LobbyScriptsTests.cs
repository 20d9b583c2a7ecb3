using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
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
        GameRun.StartAtMainMenu();
        GameSettings settings = Game.Instance.GameSettings;
        int planets = settings.LastNumberOfPlanets, seed = settings.LastMapSeed;
        MapStyle style = settings.LastMapStyle;
        settings.LastNumberOfPlanets = 80;
        settings.LastMapStyle = MapStyle.Realistic;
        settings.LastMapSeed = 777;
        settings.SaveToDisk();
        // The lobby reads the saved setup, as on the first hosting of a session.
        LobbyOptions.Instance.NeedToPopulateControlsFromSettings = true;
        // One script names a parameter the operation does not take, one has no operations node.
        File.WriteAllText( ScriptsFolder + "BrokenParameter.xml", "<LobbySetupScript Name=\"Broken parameter\" GrammarVersion=\"2\"><LobbySetupScriptOperations>\n SetNumberOfPlanets(\"forty\");\n</LobbySetupScriptOperations></LobbySetupScript>" );
        File.WriteAllText( ScriptsFolder + "BrokenNoOperations.xml", "<LobbySetupScript Name=\"Broken no operations\" GrammarVersion=\"2\"/>" );
        // A good one whose last ';' ends the operations text.
        File.WriteAllText( ScriptsFolder + "TightEnd.xml", "<LobbySetupScript Name=\"Tight end\" SortOrder=\"2\" GrammarVersion=\"2\"><LobbySetupScriptOperations>SetNumberOfPlanets(30);</LobbySetupScriptOperations></LobbySetupScript>" );
        long mainLog = LogLength( "ZenmevelDebugLog.log" ), scriptLog = LogLength( "LobbySetupScriptLog.log" );
        string screen;
        try
        {
            screen = GameRun.Run( "wait 300\nclick MainMen_btnHost\nwait 1500\nwaitms 250\nscreen\nclick NoneSelected\nwait 2\nscreen\nclick Small simple galaxy\nwait 20\nscreen\nclick Exit\nwait 5\n", 2200 );
        }
        finally
        {
            File.Delete( ScriptsFolder + "BrokenParameter.xml" );
            File.Delete( ScriptsFolder + "BrokenNoOperations.xml" );
            File.Delete( ScriptsFolder + "TightEnd.xml" );
        }
        try
        {
            string[] screens = screen.Split( "screen (" );
            Assert.Contains( "] 80\n", screens[1] );
            Assert.Contains( "] 777\n", screens[1] );
            // The open list: the "none" entry once, the shipped and the good script with its
            // operation, neither broken one.
            Assert.Equal( 2, Regex.Matches( screens[2], "NoneSelected" ).Count );
            Assert.Contains( "Small simple galaxy", screens[2] );
            Assert.Contains( "Tight end", screens[2] );
            Assert.Single( LobbyOptions.Instance.LobbySetupScriptSelect.GetItems().Find( s => s?.Name == "Tight end" ).LobbySetupScriptOperations );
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
            // The lobby keeps its choice for the next hosting, as in one session of the game.
            LobbyOptions.Instance.LobbySetupScriptSelect.SetSelectedItemByIndex( 0 );
            settings = Game.Instance.GameSettings;
            settings.LastNumberOfPlanets = planets;
            settings.LastMapStyle = style;
            settings.LastMapSeed = seed;
            settings.SaveToDisk();
        }
    }

    /// <summary>
    /// With the offroad expansion installed (unowned, so on trial), the host takes the champion's
    /// role in the lobby, applies the shipped script and starts on a planet beside an offroad
    /// nebula. The champion's ship, selected by its key and sent there from the galaxy map, finds
    /// the nebula's scenario not yet chosen; one is picked, seeded, and its first stage begins with its journal
    /// entry; the factions' ships meet, and the stage ends with its next entry before the game is lost.
    /// Then, with debug output on, one key starts the unit relative chart's fights and
    /// another writes the secondary data sheets and closes the game; leaving the game ends the chart.
    /// </summary>
    [Fact]
    public void AChampionStartsAnOffroadScenarioAndTheExportKeysWriteTheirFiles()
    {
        GameRun.StartAtMainMenu();
        // What the first start of the process finds for the expansion installed with no proof of
        // ownership (RuntimeData/Expansions/4/Version.txt alone): a trial of it. The lobby fills
        // its controls again, as after the expansions are switched in the licence window.
        ExpansionsStatus installed = Game.ExpansionStatusesInternal[(int)Expansion.AncientShadows];
        Game.ExpansionStatusesInternal[(int)Expansion.AncientShadows] = ExpansionsStatus.TrialOnly;
        LobbyOptions.Instance.NeedToPopulateControlsFromSettings = LobbyOptions.Instance.NeedToPopulateOptionsFromControls = true;
        GameSettings settings = Game.Instance.GameSettings;
        int planets = settings.LastNumberOfPlanets, seed = settings.LastMapSeed;
        MapStyle style = settings.LastMapStyle;
        KeyBind[] binds = { KeyBind.GalaxyWideSelectChampion, KeyBind.SwitchBetweenPlanetAndGalaxyView, KeyBind.Debug,
            KeyBind.DebugOnlyExportUnitRelativeChart, KeyBind.DebugOnlyExportExcelSecondaries, KeyBind.ShowInGameMenu };
        KeyCode[] keys = { KeyCode.F3, KeyCode.F4, KeyCode.F6, KeyCode.F7, KeyCode.F8, KeyCode.F10 }, oldKeys = new KeyCode[binds.Length];
        for ( int i = 0; i < binds.Length; i++ )
        {
            oldKeys[i] = settings.Bindings.Bindings[binds[i]].Key;
            settings.Bindings.Bindings[binds[i]].Key = keys[i];
        }
        try
        {
            // The engine's clock decides whether a second dropdown may open: the waitms lets it.
            GameRun.Run( "wait 5\nclick MainMen_btnHost\nwait 1500\nwaitms 250\nclick ManagePlayers_HumanPlayerRole_Normal\nwait 2\n" +
                "click ManagePlayers_HumanPlayerRole_NormalAndFreeAgent\nwaitms 250\nclick NoneSelected\nwait 2\nclick Small simple galaxy\nwait 20\nquit\n" );
            // A home beside an offroad nebula whose scenario's first stage ends before the AI's threat
            // fleet takes the home.
            Planet home = Game.Instance.planets[19];
            Planet nebula = home.LinkedPlanets.Find( l => l.IsOffroad );
            Assert.Equal( 20, Game.Instance.planets.FindAll( p => !p.IsObstacle && !p.IsOffroad && !p.IsNomad ).Count );
            GameRun.Run( "wait 5\nclickat " + home.DisplayOnly_EffectiveGalaxyLocationCenter.X + " " + home.DisplayOnly_EffectiveGalaxyLocationCenter.Y +
                "\nwait 10\nclick StartGame\nwait 100\nquit\n" );
            Player host = Game.Instance.players[0];
            Assert.Equal( HumanPlayerRole.NormalAndFreeAgent, host.HumanPlayerRole );
            Assert.Equal( 4242, Game.Instance.MapRandomSeed );
            // The lobby opens next time with the script's planets, the offroad nebulae not counted.
            Assert.Equal( 20, settings.LastNumberOfPlanets );
            ForegroundObject champion = host.HumanHeroShips[0];
            Assert.Same( home, champion.CurrentPlanet );
            OffroadScenario scenario = OffroadScenarioLogic.Instance.GetScenarioContainingPlanet( nebula );
            Assert.Equal( OffroadScenarioType.ScenarioNotYetSelected, scenario.TypeData.Type );

            // The champion is selected, and sent to the nebula with a right click on the galaxy map.
            GameRun.Run( "wait 5\nkey F3\nwait 2\nkey F4\nwait 5\nquit\n" );
            Assert.True( champion.IsSelectedNonSim );
            GameRun.Run( "wait 2\nclickat " + nebula.DisplayOnly_EffectiveGalaxyLocationCenter.X + " " + nebula.DisplayOnly_EffectiveGalaxyLocationCenter.Y + " right\nwait 5\nquit\n" );
            for ( int i = 0; i < 30 && OffroadScenarioLogic.Instance.GetGameSecondOfStartingOfScenarioType( scenario.TypeData.Type ) < 0; i++ )
                GameRun.Run( "wait 100\nquit\n" );
            OffroadScenarioType type = scenario.TypeData.Type;
            Assert.NotEqual( OffroadScenarioType.ScenarioNotYetSelected, type );
            Assert.Same( nebula, champion.CurrentPlanet );
            Assert.True( OffroadScenarioLogic.Instance.GetGameSecondOfStartingOfScenarioType( type ) > 0 );
            Assert.Equal( 1, OffroadScenarioLogic.Instance.GetNumberOfScenariosGeneratedOfType( type ) );
            Assert.True( JournalEntry.CheckForExistenceOfJournalEntry( Enum.Parse<JournalEntryType>( "OffroadScenario_" + type + "_0_HeroArrived" ) ) );
            Assert.Contains( nebula.FgPlayerUnits, u => u != champion && u.UnitData.Immutable.Type.ToString().Contains( "Starbase" ) );
            Predicate<JournalEntry> ofScenario = e => e.Type.ToString().StartsWith( "OffroadScenario_" + type + "_" );
            for ( int i = 0; i < 40 && Game.Instance.JournalEntries.FindAll( ofScenario ).Count < 2; i++ )
                GameRun.Run( "wait 100\nquit\n" );
            Assert.Equal( 2, Game.Instance.JournalEntries.FindAll( ofScenario ).Count );
            Assert.False( Game.Instance.IsGameOver );

            string data = Configuration.CurrentDirectory + "Data/";
            string[] sheets = { "StrongWeak.xls", "AgainstBasic.xls", "ShipDataFull.xls", "ShipDataStatsOnly.xls", "TechData.xls", "KnowledgeBreakdown.xls", "AIProgressIncreases.txt" };
            foreach ( string sheet in sheets )
                if ( File.Exists( data + sheet ) )
                    File.Delete( data + sheet );
            string screen = GameRun.Run( "wait 5\nkey F6\nwait 2\nkey F7\nwait 5\nscreen\nkey F8\nwait 5\n", 100 );
            Assert.True( Application.IsQuitting );
            Assert.True( Game.Instance.DebugOutputOn );
            Assert.True( Game.Instance.IsExportingUnitRelativeChart );
            Assert.Contains( "Exporting unit relative chart...", screen );
            foreach ( string sheet in sheets )
                Assert.True( File.Exists( data + sheet ), sheet );
            string ships = File.ReadAllText( data + "ShipDataFull.xls" );
            Assert.StartsWith( "<?xml", ships );
            Assert.Contains( "<Worksheet ss:Name=\"Ship Data " + Game.GameVersionString + "\">", ships );
            Assert.Contains( ">" + champion.UnitData.Immutable.ShortName + "<", ships );

            GameRun.Run( "wait 5\nkey F10\nwait 3\nclick QuitGame\nwait 3\nclick OK\nwait 30\nquit\n" );
            Assert.False( Game.Instance.IsExportingUnitRelativeChart );
        }
        finally
        {
            LobbyOptions.Instance.LobbySetupScriptSelect.SetSelectedItemByIndex( 0 );
            Game.ExpansionStatusesInternal[(int)Expansion.AncientShadows] = installed;
            LobbyOptions.Instance.NeedToPopulateControlsFromSettings = LobbyOptions.Instance.NeedToPopulateOptionsFromControls = true;
            for ( int i = 0; i < binds.Length; i++ )
                settings.Bindings.Bindings[binds[i]].Key = oldKeys[i];
            settings.LastNumberOfPlanets = planets;
            settings.LastMapStyle = style;
            settings.LastMapSeed = seed;
            settings.SaveToDisk();
        }
    }
}
