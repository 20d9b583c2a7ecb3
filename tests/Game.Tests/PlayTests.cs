using System;
using System.Linq;
using Xunit;

public class PlayTests
{
    /// <summary>Hosts a game on the 40-planet map of seed 12345 from Aosgen, whose planet view
    /// shows the command station at 960,540 and the space dock at 1760,540.</summary>
    private const string HostAndStart =
        "wait 300\nclick MainMen_btnHost\nwait 30\nclickat 1002 573\nwaitms 250\nclickat 287 928\nclick 40\nwait 5\nclickat 219 1013\n" +
        "key Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\n" +
        "type 12345\nwait 5\nclick GenerateMap\nwait 10\nclickat 768 333\nwait 10\nclick StartGame\nwait 120\n";

    /// <summary>The selected builder's first category shows its first item at 40,896 (the space
    /// dock's fighter, the command station's space dock).</summary>
    private const string BuyFirstItem = "wait 10\nclickat 40 896\nwait 10\n";

    /// <summary>The command station's first category (40,946), Economy, shows the harvesters'
    /// exo-shield sixth (240,896), after the harvester, the engineers and the energy collector, and
    /// its detail under the mouse.</summary>
    private const string ShowExoShieldForBuilding = "clickat 960 540\nwait 10\nclickat 40 946\nwait 10\nmove 240 896\nwait 5\nscreen\n";

    /// <summary>The home science lab at 460,540 shows its tech button at 40,848, its category at
    /// 40,946 and then the category's fifth tech, the exo-shield's, at 200,896.</summary>
    private const string ResearchExoShield = "clickat 460 540\nwait 10\nclickat 40 848\nwait 10\nclickat 40 946\nwait 10\nclickat 200 896\nwait 10\n";

    private static Player Human { get { return Game.Instance.players[0]; } }

    private static ForegroundObject[] UnitsOf( ForegroundObjectType Type )
    {
        return Game.Instance.globalFgObjectsInternal.Values.Where( u => u.UnitData.PlayerNumber == 0 && u.UnitData.Immutable.Type == Type ).ToArray();
    }

    private static ZenmevelPoint WorldAt( int X, int Y )
    {
        return Game.Instance.PointFromCursor( ZenmevelPoint.Create( X, Y ) );
    }

    private static bool IsNear( ForegroundObject Unit, ZenmevelPoint Point )
    {
        return Math.Abs( Unit.LocationCenter.X - Point.X ) <= 30 && Math.Abs( Unit.LocationCenter.Y - Point.Y ) <= 30;
    }

    /// <summary>
    /// The space dock's buy button queues a fighter, which the dock builds for a metal; the command
    /// station's buy button places a space dock where clicked, which builds itself there, and queues
    /// a colony ship, whose menu offers no AI command station.
    /// </summary>
    [Fact]
    public void TheHomeworldBuildsAShipFromItsDockAndAStructureWhereItIsPlaced()
    {
        try
        {
            // The home command station places a harvester on each metal spot by itself; once they
            // stand, what they make each second is counted apart.
            GameRun.Run( HostAndStart + "quit\n" );
            GameRun.RunUntil( () => UnitsOf( ForegroundObjectType.MetalHarvester ).Count( h => !h.IsSelfBuilding ) == Game.Instance.planets.First( p => p.PlayerHomePlanet == 0 ).FgEnergyCapsules.Count );
            GameRun.Play( "clickat 1760 540\n" + BuyFirstItem + "quit\n" );
            FInt metal = Human.StoredMetal;
            int second = Game.Instance.GameSecond;
            ForegroundObject dock = UnitsOf( ForegroundObjectType.SpaceDock ).Single();
            GameRun.RunUntil( () => dock.BuyQueue != null && dock.BuyQueue.Count == 1 && dock.BuyQueue[0].TypeToBuild == ForegroundObjectType.Fighter );
            GameRun.RunUntil( () => UnitsOf( ForegroundObjectType.Fighter ).Length == 1 );
            Assert.Empty( dock.BuyQueue );
            Assert.Equal( metal - Mat.One + Human.MetalInPerEvent * ( Game.Instance.GameSecond - second ), Human.StoredMetal );

            // The command station's second category (80,946) holds the space dock third, after the
            // colony ship and the mobile builder.
            GameRun.Play( "clickat 960 540\nwait 10\nclickat 80 946\nwait 10\nclickat 120 896\nwait 10\nquit\n" );
            // The click that starts a placement places nothing for 300 ms (real time).
            System.Threading.Thread.Sleep( 400 );
            GameRun.Play( "clickat 1400 800\nwait 5\nquit\n" );
            GameRun.RunUntil( () => UnitsOf( ForegroundObjectType.SpaceDock ).Length == 2 );
            ForegroundObject placed = UnitsOf( ForegroundObjectType.SpaceDock ).Single( d => d != dock );
            Assert.Equal( WorldAt( 1400, 800 ), placed.LocationCenter );
            GameRun.RunUntil( () => !placed.IsSelfBuilding );

            // The colony ship (the second category's first) places the player's command stations
            // only, the plain one first (its category's first item). It is taken from a box around
            // the station that leaves out the fighter, which a box would take alone.
            GameRun.Play( "clickat 960 540\nwait 10\nclickat 80 946\nwait 10\nclickat 40 896\nwait 10\nquit\n" );
            GameRun.RunUntil( () => UnitsOf( ForegroundObjectType.ColonyShip ).Length == 1 );
            Assert.Contains( "OrbitalCommandStation_Full", GameRun.Play( "drag 700 350 1200 750\nwait 10\nclick ColonyShip_Short\nwait 10\nclickat 40 946\nwait 10\nmove 40 896\nwait 5\nscreen\nquit\n" ) );
            Assert.DoesNotContain( DatabaseContent.BuyCategories[(int)BuyCategory.CommandBuildingCommand].SubTypes, t => t.ToString().Contains( "AI" ) );
        }
        finally
        {
            Game.Instance.ShutdownGame( false, true );
        }
    }

    /// <summary>
    /// A ship taken in a box goes where the right button points, and so does a light starship that
    /// the home's starship constructor (at 1760,940) builds; Ctrl and a digit make the
    /// selection a control group that the digit brings back; the selection's menu sends it on an
    /// attack move to a point set on the map; the pause key stops the game's clock and starts it
    /// again, and plus speeds it up.
    /// </summary>
    [Fact]
    public void ASelectedShipGoesWhereOrderedAndTheGamePausesResumesAndSpeedsUp()
    {
        try
        {
            GameRun.Run( HostAndStart + "clickat 1760 540\n" + BuyFirstItem + "clickat 1760 940\n" + BuyFirstItem + "quit\n" );
            // Settings saved before these binds had keys keep them unbound.
            foreach ( KeyBind bind in new[] { KeyBind.InitiateTogglePauseGame, KeyBind.SimSpeedPlus, KeyBind.OpenDefaultContextMenu, KeyBind.SetControlGroup, KeyBind.ControlGroup_1 } )
                Game.Instance.GameSettings.Bindings.Bindings[bind].Key = KeyBindData.GetDataForBind( bind ).DefaultKey;
            GameRun.RunUntil( () => UnitsOf( ForegroundObjectType.Fighter ).Length == 1 );
            ForegroundObject fighter = UnitsOf( ForegroundObjectType.Fighter ).Single();
            GameRun.RunUntil( () => UnitsOf( ForegroundObjectType.LightStarship ).Length == 1 );
            ForegroundObject starship = UnitsOf( ForegroundObjectType.LightStarship ).Single();
            // A box round the fighter and the starship takes both.
            GameRun.Play( "drag 1600 400 1900 1030\nwait 5\nquit\n" );
            Assert.True( fighter.IsSelectedNonSim && starship.IsSelectedNonSim );
            GameRun.Play( "drag 1650 850 1870 1030\nwait 5\nclickat 1000 700 right\nwait 5\nquit\n" );
            GameRun.RunUntil( () => IsNear( starship, WorldAt( 1000, 700 ) ) );

            GameRun.Play( "drag 1600 400 1900 700\nwait 5\nclickat 1000 300 right\nwait 5\nquit\n" );
            Assert.True( fighter.IsSelectedNonSim );
            GameRun.RunUntil( () => IsNear( fighter, WorldAt( 1000, 300 ) ) );

            GameRun.Play( "key LeftControl+Alpha1\nwait 5\nclickat 300 300\nwait 5\nquit\n" );
            Assert.Empty( Game.Instance.selectedObjs );
            GameRun.RunUntil( () => Human.HumanControlGroups[1].Contains( fighter ) );
            // A second press within 350 ms (real time) of the first would centre on the group instead.
            System.Threading.Thread.Sleep( 400 );
            GameRun.Play( "key Alpha1\nwait 5\nquit\n" );
            Assert.True( fighter.IsSelectedNonSim );

            GameRun.Play( "move 1000 300\nkey Menu\nwait 5\nclick ContextMenu_SpecialMove\nwait 5\nclick ContextMenu_FireWhileMoving\nwait 5\n" +
                "click ContextMenu_SetDestination\nwait 5\nclickat 900 700\nwait 5\nclick ContextMenu_Execute\nwait 5\nquit\n" );
            GameRun.RunUntil( () => IsNear( fighter, WorldAt( 900, 700 ) ) );
            Assert.True( fighter.IsAttackMoving );

            GameRun.Play( "key Pause\nwait 5\nquit\n" );
            GameRun.RunUntil( () => Game.Instance.RunStatus == RunStatus.Paused );
            int second = Game.Instance.GameSecond;
            GameRun.Play( "", 300 );
            Assert.Equal( second, Game.Instance.GameSecond );
            GameRun.Play( "key Pause\nwait 5\nkey Plus\nwait 5\nquit\n" );
            GameRun.RunUntil( () => Game.Instance.GameSecond > second && Game.Instance.GameSpeed == 1 );
        }
        finally
        {
            Game.Instance.ShutdownGame( false, true );
        }
    }

    /// <summary>
    /// A ship sent to a neighbouring AI planet from the galaxy map goes through the wormhole, and
    /// the right button on an enemy there makes it that ship's target; a click on the wormhole home
    /// in the planet view goes back there.
    /// </summary>
    [Fact]
    public void AShipSentThroughAWormholeAttacksTheEnemyPointedAt()
    {
        try
        {
            GameRun.Run( HostAndStart + "clickat 1760 540\n" + BuyFirstItem + "quit\n" );
            GameRun.RunUntil( () => UnitsOf( ForegroundObjectType.Fighter ).Length == 1 );
            ForegroundObject fighter = UnitsOf( ForegroundObjectType.Fighter ).Single();
            Planet home = Game.Instance.LocalCurrentPlanetNonSim;
            // The global bar's third button opens the map menu; Asce shows at 729,448 on the galaxy map.
            GameRun.Play( "drag 1600 400 1900 700\nwait 5\nclickat 120 1029\nwait 5\nclick ContextMenu_OpenGalaxyMap\nwait 5\nclickat 729 448 right\nwait 5\nquit\n" );
            Planet asce = Game.Instance.planets.Single( p => p.Name == "Asce" );
            GameRun.RunUntil( () => fighter.CurrentPlanet == asce );

            // The fighter sits on the wormhole it came through, where a press travels back, so the
            // box starts off it.
            GameRun.Play( "clickat 729 448\nwait 5\ndrag 660 240 1260 840\nwait 5\nquit\n" );
            Assert.Same( asce, Game.Instance.LocalCurrentPlanetNonSim );
            Assert.True( fighter.IsSelectedNonSim );
            // One that can be attacked: not the command station that a shield guard post makes invincible.
            ForegroundObject enemy = asce.FgPlayerUnits.Where( u => u.UnitData.PlayerNumber != 0 && u.UnitData.MoveSpeed == 0 && !u.GetHasTemporaryInvincibility() ).First();
            // The view is brought over the enemy, as the player would scroll it.
            Game.Instance.SetViewportCenter( enemy.LocationCenter.X, enemy.LocationCenter.Y );
            GameRun.Play( "clickat 960 540 right\nwait 5\nquit\n" );
            GameRun.RunUntil( () => fighter.CurrentCommands != null && fighter.CurrentCommands.Any( c => c.Type == UnitCommandType.Attack && c.TargetObject == enemy ) );

            // A click on the wormhole back, in the planet view, takes the view home.
            OtherObject back = asce.FgWormholes.Single( w => w.MobileData.WormholeData.WormholeEndpoint == home );
            Game.Instance.SetViewportCenter( back.LocationCenter.X, back.LocationCenter.Y );
            GameRun.Play( "clickat 960 540\nwait 5\nquit\n" );
            Assert.Same( home, Game.Instance.LocalCurrentPlanetNonSim );
        }
        finally
        {
            Game.Instance.ShutdownGame( false, true );
        }
    }

    /// <summary>
    /// The home science lab's tech button, category and tech unlock the harvesters' exo-shield for
    /// its knowledge, once, and the command station then offers it where it showed it locked; a
    /// tech that costs hero unlock points the player lacks (no lab offers those) stays locked; the
    /// exo-shield placed on a harvester shields it.
    /// </summary>
    [Fact]
    public void ResearchingATechSpendsItsKnowledgeOnceAndNeedsWhatItCosts()
    {
        try
        {
            Assert.Contains( "HarvesterExoShield_FullLocked", GameRun.Run( HostAndStart + ShowExoShieldForBuilding + "quit\n" ) );
            // The home lab gathers knowledge meanwhile; what it gathers is counted apart.
            FInt knowledge = Human.StoredKnowledge - Human.KnowledgeFromPlanets.Sum();
            GameCommand command = GameCommand.Create( GameCommandType.ResearchTech, false );
            command.Fill( (int)TechType.UnlockHeroFlakModule, Game.Instance.relatedPlayer );
            Game.Instance.RequestGameCommand( command );
            // The tech is clicked twice.
            GameRun.Play( ResearchExoShield + "clickat 200 896\nwait 10\nquit\n" );
            GameRun.RunUntil( () => Human.UnlockedTechTypes.Contains( TechType.UnlockHarvesterExoShield ) );
            Assert.Contains( "TechAlreadyUnlocked", GameRun.Play( "move 200 896\nwait 5\nscreen\nquit\n" ) );
            Assert.Equal( knowledge + Human.KnowledgeFromPlanets.Sum() - DatabaseContent.TechPrototypes[(int)TechType.UnlockHarvesterExoShield].PurchaseCost, Human.StoredKnowledge );
            string screen = GameRun.Play( ShowExoShieldForBuilding + "quit\n" );
            Assert.Contains( "HarvesterExoShield_Full", screen );
            Assert.DoesNotContain( "Locked", screen );
            Assert.DoesNotContain( TechType.UnlockHeroFlakModule, Human.UnlockedTechTypes );

            // The harvester (Economy's first) placed on a metal spot, and the exo-shield then placed
            // on it, shields it. The view is brought over the spot, as the player would scroll it.
            ZenmevelPoint spot = Game.Instance.LocalCurrentPlanetNonSim.FgEnergyCapsules[0].LocationCenter;
            ZenmevelPoint station = Human.CommandStationsHome.Single().LocationCenter;
            foreach ( int item in new[] { 40, 240 } )
            {
                Game.Instance.SetViewportCenter( station.X, station.Y );
                GameRun.Play( "clickat 960 540\nwait 10\nclickat 40 946\nwait 10\nclickat " + item + " 896\nwait 10\nquit\n" );
                Game.Instance.SetViewportCenter( spot.X, spot.Y );
                System.Threading.Thread.Sleep( 400 );
                GameRun.Play( "clickat 960 540\nwait 5\nquit\n" );
            }
            GameRun.RunUntil( () => UnitsOf( ForegroundObjectType.MetalHarvester ).Any( h => h.LocationCenter == spot && h.CurrentExoShield != null && h.CurrentExoShield.IsForceFieldOn ) );
        }
        finally
        {
            Game.Instance.ShutdownGame( false, true );
        }
    }
}
