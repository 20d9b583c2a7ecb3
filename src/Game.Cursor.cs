using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Game {
    private Planet hoverPlanetPathDestination = null;
    private Planet hoverPlanetPathStart = null;

    #region screen and world points
    /// <summary>
    /// The screen point at which a point of the planet view is drawn.
    /// </summary>
    public ZenmevelPoint PointToCursor( ZenmevelPoint WorldPoint ) {
        float zoomFloat = this.zoom.ToFloatNonSim();
        return ZenmevelPoint.Create( Mathf.RoundToInt( ( WorldPoint.X - this.ViewportX ) * zoomFloat ),
                                     Mathf.RoundToInt( ( WorldPoint.Y - this.ViewportY ) * zoomFloat ) );
    }
    public ZenmevelPoint PointToCursor( int X, int Y ) {
        return this.PointToCursor( ZenmevelPoint.Create( X, Y ) );
    }
    /// <summary>
    /// The point of the planet view drawn at a screen point.
    /// </summary>
    public ZenmevelPoint PointFromCursor( ZenmevelPoint ScreenPoint ) {
        float zoomFloat = this.zoom.ToFloatNonSim();
        return ZenmevelPoint.Create( this.ViewportX + Mathf.RoundToInt( ScreenPoint.X / zoomFloat ),
                                     this.ViewportY + Mathf.RoundToInt( ScreenPoint.Y / zoomFloat ) );
    }
    /// <summary>
    /// The galaxy map draws a map point at the point divided by the galaxy scale, so a screen point
    /// is turned back into a map point by multiplying.
    /// </summary>
    public ZenmevelPoint ComputeInGameGalaxyMapPointFromScreenPoint( ZenmevelPoint ScreenPoint ) {
        return ZenmevelPoint.Create( ( ScreenPoint.X * this.WidthScaleFGalaxy ).IntValue, ( ScreenPoint.Y * this.HeightScaleFGalaxy ).IntValue );
    }
    #endregion

    #region mouse and keys
    /// <summary>
    /// Runs on every GUI mouse update: drags a planet of the local player's own galaxy layout,
    /// stretches the selection rectangle while the left button is held, and keeps the path to the
    /// planet under the cursor up to date.
    /// </summary>
    public void MouseMove() {
        if ( this.PlanetCurrentlyBeingDragged != null ) {
            if ( ZenmevelMouseInput.NonGUIInstance.LeftBeingHeldDown )
                this.PlanetCurrentlyBeingDragged.DisplayOnly_MoveAlternateLayoutPositionTo( this.ComputeInGameGalaxyMapPointFromScreenPoint( ZenmevelMouseInput.NonGUIInstance.ScreenPoint ), false );
            else
                this.PlanetCurrentlyBeingDragged = null;
        }
        if ( !this.ShowGalaxyView && ZenmevelMouseInput.NonGUIInstance.LeftBeingHeldDown && ( this.SelectionOrigin.X != 0 || this.SelectionOrigin.Y != 0 ) )
            this.SetSelectionRectangleFromPoint( ZenmevelMouseInput.NonGUIInstance.ScreenPoint );

        Planet start = LobbyOptions.Instance.ShouldBeDrawnNextGUIFrame ? this.currentPlanetLobbyNonSim : this.LocalCurrentPlanetNonSim;
        if ( this.HoverPlanet == this.hoverPlanetPathDestination && start == this.hoverPlanetPathStart )
            return;
        this.hoverPlanetPathDestination = this.HoverPlanet;
        this.hoverPlanetPathStart = start;
        this.HoverPlanetPathNonSim.Clear();
        if ( start == null || this.HoverPlanet == null || start == this.HoverPlanet )
            return;
        // The path from FindShortestPathBetweenPlanetsSimOrNonSim leaves out the start, which the
        // drawn path and the hop count include.
        List<Planet> path = this.FindShortestPathBetweenPlanetsSimOrNonSim( start, this.HoverPlanet,
            this.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ), false, false, true, false, false );
        if ( path.Count == 0 )
            return;
        this.HoverPlanetPathNonSim.Add( start );
        this.HoverPlanetPathNonSim.AddRange( path );
    }

    /// <summary>
    /// A turn of the wheel zooms a quarter in, or a fifth out, from the zoom being headed for.
    /// Zooming in heads for the cursor; zooming out stays centred.
    /// </summary>
    public void MouseWheel( float Amount ) {
        if ( this.ShowGalaxyView || this.RunStatus == RunStatus.GameStart || ZenmevelMouseInput.NonGUIInstance.InsideGUIWindow )
            return;
        bool isZoomIn = Amount > 0;
        FInt target = this.GetEffectiveAdditiveZoom( isZoomIn ) * ( isZoomIn ? FInt.FromParts( 1, 250 ) : FInt.FromParts( 0, 800 ) );
        this.SetZoomWithSpeed( target, false, !isZoomIn, this.GameSettings.WheelZoomSpeed );
    }

    /// <summary>
    /// Pans the planet view like edge panning does, in the given direction.
    /// </summary>
    public void KeyScroll( int DirectionX, int DirectionY ) {
        if ( this.ShowGalaxyView || this.RunStatus == RunStatus.GameStart )
            return;
        int moveAmount = (int)Math.Ceiling( this.GameSettings.BasePanSpeed.ToDoubleNonSim() * this.RealControlsDeltaTime / this.Zoom.ToFloatNonSim() );
        if ( moveAmount < 1 )
            moveAmount = 1;
        if ( this.GameSettings.ReversePanSpeed != this.ActiveKeyBinds[(int)KeyBind.Shift] )
            moveAmount *= 2;
        this.SetViewportCenter( this.ViewportCenterX + DirectionX * moveAmount, this.ViewportCenterY + DirectionY * moveAmount );
    }

    /// <summary>
    /// True while a menu is open: a window that hides the game's HUD, such as the in-game menu or
    /// the settings.
    /// </summary>
    public bool IsMenuShowing {
        get {
            foreach ( AbstractZenmevelWindow window in ZenmevelGUIManager.Instance.AllWindows )
                if ( window.ShouldBeDrawnNextGUIFrame && window.SuppressesGameHUD )
                    return true;
            return false;
        }
    }
    #endregion

    #region selection
    /// <summary>
    /// The rectangle from where the drag began to the point under the cursor. A click without a
    /// drag gives a rectangle of no width and height.
    /// </summary>
    public void SetSelectionRectangleFromPoint( ZenmevelPoint ScreenPoint ) {
        ZenmevelPoint worldPoint = this.PointFromCursor( ScreenPoint );
        this.SelectionRectangle = ZenmevelRectangle.Create( Math.Min( worldPoint.X, this.SelectionOrigin.X ), Math.Min( worldPoint.Y, this.SelectionOrigin.Y ),
            Math.Abs( worldPoint.X - this.SelectionOrigin.X ), Math.Abs( worldPoint.Y - this.SelectionOrigin.Y ) );
    }
    /// <summary>
    /// A zero origin marks that no drag is under way.
    /// </summary>
    public void ClearSelectionRectangle() {
        this.SelectionOrigin = ZenmevelPoint.Create( 0, 0 );
        this.SelectionRectangle = ZenmevelRectangle.Create( -1, -1, -1, -1 );
        IsThereAnyReasonToDrawAFrameRightNow = true;
    }

    /// <summary>
    /// Selects the match after the last selected one, or the first, and centres the view on it.
    /// AddToSelection keeps what was selected; SelectAllMatches selects every match at once.
    /// </summary>
    private void GotoNextSelectedFromGroup( List<ForegroundObject> Matches, List<ForegroundObject> UnitsOnPlanet, bool AddToSelection, bool SelectAllMatches ) {
        if ( Matches.Count == 0 ) {
            this.PlaySound( "Buzz", SoundType.Interface );
            return;
        }
        int next = 0;
        for ( int i = 0; i < Matches.Count; i++ )
            if ( Matches[i].IsSelectedNonSim )
                next = i + 1;
        if ( next >= Matches.Count )
            next = 0;
        if ( !AddToSelection ) {
            for ( int i = 0; i < UnitsOnPlanet.Count; i++ )
                UnitsOnPlanet[i].IsSelectedNonSim = false;
        }
        if ( SelectAllMatches ) {
            for ( int i = 0; i < Matches.Count; i++ )
                Matches[i].IsSelectedNonSim = true;
        } else
            Matches[next].IsSelectedNonSim = true;
        this.SetViewportCenter( Matches[next].LocationCenter.X, Matches[next].LocationCenter.Y );
        this.SelectedChangedNonSim = true;
        this.PlaySound( "SelectUnits", SoundType.Interface );
    }

    /// <summary>
    /// Centres the view on the object after the one it is centred on now, or on the first.
    /// </summary>
    private void GotoNextOnScreenFromGroup( List<OtherObject> Group ) {
        if ( Group.Count == 0 ) {
            this.PlaySound( "Buzz", SoundType.Interface );
            return;
        }
        int next = 0;
        for ( int i = 0; i < Group.Count; i++ ) {
            if ( Group[i].LocationCenter.X == this.ViewportCenterX && Group[i].LocationCenter.Y == this.ViewportCenterY ) {
                next = ( i + 1 ) % Group.Count;
                break;
            }
        }
        this.SetViewportCenter( Group[next].LocationCenter.X, Group[next].LocationCenter.Y );
    }
    #endregion
}
