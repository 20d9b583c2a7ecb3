using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class ScrapAndTransportTests
{
    private static ForegroundObject[] UnitsOf( ForegroundObjectType Type )
    {
        return Game.Instance.globalFgObjectsInternal.Values.Where( u => u.UnitData.PlayerNumber == 0 && u.UnitData.Immutable.Type == Type && !u.ToBeRemoved ).ToArray();
    }

    /// <summary>Goes on with the running game from Script until Done holds, looking every few
    /// frames. Each run starts with the mouse at the top left, where it would scroll the planet
    /// view, so it is brought to the middle first.</summary>
    private static void PlayUntil( string Script, Func<bool> Done )
    {
        GameRun.Run( "move 960 540\n" + Script + "quit\n" );
        for ( int i = 0; i < 500 && !Done(); i++ )
            GameRun.Run( "move 960 540\n", 5 );
        Assert.True( Done() );
    }

    /// <summary>
    /// The space dock (1760,540) builds a transport (the fourth ship of its first fleet category) and
    /// three fighters. One fighter, taken with a click, goes with the scrap key; the other two, taken
    /// in a box and sent with the right button onto the transport, board it, and it carries them
    /// through the wormhole to Asce (729,448 on the galaxy map), where the unload key sets them down.
    /// </summary>
    [Fact]
    public void AFighterIsScrappedAndATransportCarriesTwoOthersToAnotherPlanet()
    {
        GameRun.StartAtMainMenu();
        InputBindings.InputKeyBinding scrap = Game.Instance.GameSettings.Bindings.Bindings[KeyBind.Scrap];
        InputBindings.InputKeyBinding unload = Game.Instance.GameSettings.Bindings.Bindings[KeyBind.UnloadAll];
        scrap.Key = KeyCode.Delete;
        unload.Key = KeyCode.U;
        try
        {
            GameRun.Run( GameRun.HostAndStart + "move 960 540\nclickat 1760 540\nwait 10\nclickat 160 896\nclickat 40 896\nclickat 40 896\nclickat 40 896\nwait 10\nquit\n" );
            PlayUntil( "wait 5\n", () => UnitsOf( ForegroundObjectType.Fighter ).Length == 3 && UnitsOf( ForegroundObjectType.TransportShip ).Length == 1 );
            ForegroundObject transport = UnitsOf( ForegroundObjectType.TransportShip ).Single();

            ZenmevelPoint first = Game.Instance.PointToCursor( UnitsOf( ForegroundObjectType.Fighter )[0].LocationCenter );
            PlayUntil( "clickat " + first.X + " " + first.Y + "\nwait 5\n", () => Game.Instance.selectedObjs.Count == 1 );
            Assert.Equal( ForegroundObjectType.Fighter, Game.Instance.selectedObjs[0].UnitData.Immutable.Type );
            PlayUntil( "key Delete\nwait 5\nclick OK\nwait 5\n", () => UnitsOf( ForegroundObjectType.Fighter ).Length == 2 );

            ZenmevelPoint at = Game.Instance.PointToCursor( transport.LocationCenter );
            PlayUntil( "drag 1600 400 1900 700\nwait 5\nclickat " + at.X + " " + at.Y + " right\nwait 5\n", () => transport.TransportObjects != null && transport.TransportObjects.Count == 2 );
            // The global bar's third button opens the map menu.
            Planet asce = Game.Instance.planets.Single( p => p.Name == "Asce" );
            PlayUntil( "clickat " + at.X + " " + at.Y + "\nwait 5\nclickat 120 1029\nwait 5\nclick ContextMenu_OpenGalaxyMap\nwait 5\nclickat 729 448 right\nwait 5\nclickat 729 448\nwait 5\n",
                () => transport.CurrentPlanet == asce );
            // The view is brought over the transport, as the player would scroll it. It sits on the
            // wormhole it came through, where a click travels back, so it is taken in a box.
            Game.Instance.SetViewportCenter( transport.LocationCenter.X, transport.LocationCenter.Y );
            ForegroundObject[] riders = transport.TransportObjects.ToArray();
            PlayUntil( "drag 660 240 1260 840\nwait 2\nkey U\nwait 5\n", () => transport.TransportObjects.Count == 0 );
            Assert.All( riders, f => Assert.Same( asce, f.CurrentPlanet ) );
            // Each ship set down is sent to a slot of its own on the ring about the transport.
            ZenmevelPoint[] spots = riders.Select( f => f.DestinationPoint.IsPointEmpty() ? f.LocationCenter : f.DestinationPoint ).ToArray();
            Assert.NotEqual( spots[0], spots[1] );
        }
        finally
        {
            scrap.Key = KeyCode.None;
            unload.Key = KeyCode.None;
            Game.Instance.ShutdownGame( false, true );
        }
    }
}
