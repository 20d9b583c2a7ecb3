using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class CaptureAndDefenceTests
{
    private static Player Human { get { return Game.Instance.players[0]; } }

    /// <summary>Hosts the set map with cheats on and the chat on Return, runs the test and leaves the
    /// game for the main menu.</summary>
    private static void InHostedGameWithCheats( Action Test )
    {
        GameRun.StartAtMainMenu();
        InputBindings.InputKeyBinding chatKey = Game.Instance.GameSettings.Bindings.Bindings[KeyBind.OpenChatPopup];
        KeyCode oldChatKey = chatKey.Key;
        chatKey.Key = KeyCode.Return;
        try
        {
            GameRun.Run( GameRun.HostAndStart + "move 960 540\n" + GameRun.Chat( "cmd:enable cheats" ) + "quit\n" );
            Test();
        }
        finally
        {
            Game.Instance.ShutdownGame( false, true );
            chatKey.Key = oldChatKey;
            Game.Instance.GameSettings.SaveToDisk();
        }
    }

    /// <summary>
    /// An AI planet holding an advanced research station, picked on the galaxy map, is taken with
    /// the chat cheat that puts the player's command station in place of the AI's (a fight for it
    /// takes minutes and kills the station's neighbours); the research station passes to the
    /// player, with the knowledge and the bonus ship type the code gives on its capture.
    /// </summary>
    [Fact]
    public void TakingAnAIPlanetCapturesItsAdvancedResearchStation()
    {
        InHostedGameWithCheats( () =>
        {
            Planet planet = Game.Instance.planets.First( p => p.PlayerHomePlanet < 0 && p.FgPlayerUnits.Any( u => u.UnitData.PlayerNumber >= 8 && u.UnitData.Immutable.Type == ForegroundObjectType.AdvancedResearchStation ) );
            ZenmevelPoint onMap = planet.DisplayOnly_EffectiveGalaxyLocationCenter;
            GameRun.Play( "clickat 120 1029\nwait 5\nclick ContextMenu_OpenGalaxyMap\nwait 10\nclickat " + onMap.X + " " + onMap.Y + "\nwait 10\nquit\n" );
            Assert.Same( planet, Game.Instance.LocalCurrentPlanetNonSim );
            FInt knowledge = Human.StoredKnowledge - Human.KnowledgeFromPlanets.Sum();
            int bonusTypes = Human.UnlockedBonusShipTypes.Count;

            GameRun.Play( GameRun.Chat( "spawn military command station" ) + "quit\n" );
            GameRun.RunUntil( () => planet.ControllingPlayer == 0 && planet.FgPlayerUnits.Any( u => u.UnitData.PlayerNumber == 0 && u.UnitData.Immutable.Type == ForegroundObjectType.AdvancedResearchStation ) );
            Assert.DoesNotContain( planet.FgPlayerUnits, u => u.UnitData.PlayerNumber >= 8 && u.UnitData.Immutable.Type == ForegroundObjectType.AdvancedResearchStation );
            Assert.Equal( knowledge + (FInt)500, Human.StoredKnowledge - Human.KnowledgeFromPlanets.Sum() );
            Assert.Equal( bonusTypes + 1, Human.UnlockedBonusShipTypes.Count );
        } );
    }

    /// <summary>
    /// The command station's Defense category lists the player's force fields and mines only. A
    /// tractor beam turret, placed from the command station's Turret category (its thirteenth)
    /// away from the home's other units, takes hold of an AI fighter put beside it with the chat
    /// cheat; the fighter, sent after the home's units, stays where it was caught (the turret
    /// looks for it once a turn, so it may have taken a cycle's step by then).
    /// </summary>
    [Fact]
    public void ATractorBeamTurretHoldsAnEnemyShipInPlace()
    {
        InHostedGameWithCheats( () =>
        {
            // Zoomed out, the command station stays at 960,540. Its Defense category (the third)
            // offers the player's force field generator and mines, and none of the AI's types.
            GameRun.Play( "wheel 4\nwait 10\nclickat 960 540\nwait 10\nclickat 120 946\nwait 10\nquit\n" );
            ForegroundObjectType[] defense = Game.Instance.ButtonRows.SelectMany( row => row ).Where( b => b != null && b.Type == GameButtonType.BuyType )
                .Select( b => ( (ForegroundUnitType)b.Tag ).Immutable.Type ).ToArray();
            Assert.Contains( ForegroundObjectType.ForceFieldGenerator, defense );
            Assert.Contains( ForegroundObjectType.Mine, defense );
            Assert.DoesNotContain( defense, type => type.ToString().Contains( "AI" ) );
            GameRun.Play( "clickat 160 946\nwait 10\nclickat 520 896\nwait 10\nquit\n" );
            // The click that starts a placement places nothing for 300 ms (real time).
            System.Threading.Thread.Sleep( 400 );
            GameRun.Play( "move 300 300\nwait 5\nclickat 300 300\nwait 5\nquit\n" );
            ForegroundObject turret = null;
            GameRun.RunUntil( () => ( turret = Human.CommandStationsHome.Single().CurrentPlanet.FgPlayerUnits.FirstOrDefault( u => u.UnitData.Immutable.Type == ForegroundObjectType.TractorBeamTurret ) ) != null && !turret.IsSelfBuilding );

            ZenmevelPoint spawn = ZenmevelPoint.Create( turret.LocationCenter.X - 300, turret.LocationCenter.Y + 700 );
            GameRun.Play( GameRun.Chat( "spawn specific fg type,Fighter," + spawn.X + "," + spawn.Y + ",1,8" ) + "quit\n" );
            ForegroundObject fighter = null;
            GameRun.RunUntil( () => ( fighter = turret.CurrentPlanet.FgPlayerUnits.SingleOrDefault( u => u.UnitData.PlayerNumber == 8 ) ) != null && fighter.HeldByTractorBeam == turret && !fighter.DestinationPoint.IsPointEmpty() );
            ZenmevelPoint caught = fighter.LocationCenter;
            // Two turns on (the fighter, held, destroys the turret in about six).
            for ( int turn = Game.Instance.Turn; Game.Instance.Turn < turn + 2; )
                GameRun.Play( "wait 1\nquit\n" );
            Assert.Same( turret, fighter.HeldByTractorBeam );
            Assert.Equal( caught, fighter.LocationCenter );
        } );
    }

    /// <summary>
    /// A force field generator bought from the command station's Defense category (its first
    /// type) and taken with a box while it builds shows the production pause button (the fourth
    /// of the first button row): a click stops its building, so its health stays where it was,
    /// and a second click resumes it to full health.
    /// </summary>
    [Fact]
    public void TheProductionPauseButtonStopsAndResumesABuildingStructure()
    {
        InHostedGameWithCheats( () =>
        {
            GameRun.Play( "wheel 4\nwait 10\nclickat 960 540\nwait 10\nclickat 120 946\nwait 10\nclickat 40 896\nwait 10\nquit\n" );
            // The click that starts a placement places nothing for 300 ms (real time).
            System.Threading.Thread.Sleep( 400 );
            GameRun.Play( "move 300 300\nwait 5\nclickat 300 300\nwait 10\ndrag 250 250 350 350\nwait 5\nclickat 160 946\nwait 5\nquit\n" );
            ForegroundObject generator = Game.Instance.selectedObjs.Single();
            Assert.Equal( ForegroundObjectType.ForceFieldGenerator, generator.UnitData.Immutable.Type );
            GameRun.RunUntil( () => !generator.IsBuyQueueEnabled );
            int health = generator.Health;
            GameRun.Play( "wait 300\nquit\n" );
            Assert.True( generator.IsSelfBuilding );
            Assert.Equal( health, generator.Health );

            GameRun.Play( "clickat 160 946\nwait 5\nquit\n" );
            GameRun.RunUntil( () => !generator.IsSelfBuilding && generator.Health == generator.UnitData.MaxHealth );
        } );
    }
}
