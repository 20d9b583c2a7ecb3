/*
 * Builds one frame of the game view as ordered draw calls on the shared renderer: either the
 * planet view or the galaxy view, then screen-space HUD text and command-button state. A
 * fog-of-war visibility level is set once near the top and gates most later passes, and culling
 * passes set each object's DidRender flag so later text, health and wormhole overlays touch only
 * objects that were drawn. The unit passes also fill selectedObjs, which the UI part reads to pick
 * buildingObject and relatedPlayer; the ship-placement checks in between therefore see the values
 * left by the previous call. IsRendering, cleared in a finally block, blocks overlapping calls.
 */
using Zenmevel.Universal;
using System;
using System.Collections.Generic;
using UnityEngine;

    public partial class Game
    {
        /// <summary>
        /// WARNING! This function is running in a separate thread, not the main update thread!
        /// If you change data as part of this, bad things will happen, and not in a quick way!
        /// This is a read only thread on data! Anything that changes data, can cause the UI to render partial data and cause a nullref!
        /// </summary>
        public void DrawGame()
        {
            // Re-entry guard: if a frame is already being built, this call returns at once and
            // draws nothing, so the caller's frame simply keeps the previous draw calls.
            if ( IsRendering )
                return;
            // Set before any drawing starts and cleared only in the finally block at the end of
            // the method, so an exception inside the try region cannot leave the flag stuck on.
            IsRendering = true;

            //we draw all the foreground manually, we want to do it in a particular order rather than what unity would prefer
            if ( this.RunStatus == RunStatus.Paused && !this.GameSettings.KeepPlayingMusicWhilePaused )
            {
                // Tints everything drawn afterwards with a bluish diffuse offset while paused,
                // unless the music setting keeps playing. The tint stays on until UseDiffuseOffset
                // is switched off again, which happens before planet names in galaxy view and
                // again before the UI setup, so HUD text is not tinted.
                renderer.DiffuseOffsets = ColorMath.FromRGB( 80, 80, 120 );
                renderer.UseDiffuseOffset = true;
            }
            // Cleared each frame and rebuilt from the windows that will be drawn next GUI frame,
            // so a window that was hidden since the last frame no longer affects where the info
            // text sits.
            HighestVisibleGameButton = null;
            // Picks the visible button window with the smallest Bounds.y, that is the one reaching
            // highest on screen. Example: visible windows at y 600 and y 540 leave the one at 540
            // selected.
            for ( int i = 0; i < GameButtonWindow.Instances.Count; i++ )
            {
                GameButtonWindow window = GameButtonWindow.Instances[i];
                // Windows that are not going to be drawn are ignored entirely, so with no visible
                // windows the fallback below is used.
                if ( window.ShouldBeDrawnNextGUIFrame )
                {
                    if ( HighestVisibleGameButton == null )
                        HighestVisibleGameButton = window;
                    else if ( window.Bounds.y < HighestVisibleGameButton.Bounds.y )
                        HighestVisibleGameButton = window;
                }
            }
            // BaseInfoY is the anchor for the galaxy-view info lines drawn later (fog type,
            // alternate layout, viewing-as text). With the example window at y 540 it becomes 534;
            // with no visible window it is ViewportBaseHeight minus 10.
            if ( HighestVisibleGameButton != null )
                BaseInfoY = Mathf.RoundToInt( HighestVisibleGameButton.Bounds.y ) - 6;
            else
                BaseInfoY = ViewportBaseHeight - 10;

            // Everything that can throw is inside this try so the finally block always clears
            // IsRendering.
            try
            {
                #region Misc Background Visualizations

                // Works out how much of the current planet the local side can see. Fog only
                // applies with a current planet, outside test mode, and when the fog option is not
                // None; every other case falls through to Normal visibility.
                if ( this.LocalCurrentPlanetNonSim != null && !this.TestMode && this.Options.FowType != FogOfWarType.None )
                {
                    // Team slot 0 of the planet's unit rollup is used throughout this method as
                    // the local human-allied side.
                    PlanetUnitRollup team0 = LocalCurrentPlanetNonSim.TeamUnits[ 0 ];
                    // Any non-blind human-allied unit on the planet gives full visibility;
                    // otherwise the planet's scouting history decides between the two reduced
                    // levels.
                    if ( team0.HumanAlliedNonBlind.Count > 0 )
                        this.currentVisNonSim = FoWVisibilityType.Normal;
                    else
                    {
                        // A LastScoutedGameSecond above zero means the planet has been scouted at
                        // some point, which reveals resources as well as wormholes; a value of
                        // zero or less leaves only wormholes visible.
                        if ( this.LocalCurrentPlanetNonSim.LastScoutedGameSecond > 0 )
                            this.currentVisNonSim = FoWVisibilityType.WormholesAndResources;
                        else
                            this.currentVisNonSim = FoWVisibilityType.WormholesOnly;
                    }
                }
                else
                    this.currentVisNonSim = FoWVisibilityType.Normal;

                // Galaxy view is forced off before the game is initialised, so the planet-view
                // branch is taken and the later galaxy-only code does not run with uninitialised
                // state.
                if ( this.RunStatus == RunStatus.NotInited && this.ShowGalaxyView )
                {
                    this.ShowGalaxyView = false;
                }

                // Galaxy view draws its own backdrop without the zoom transform; the planet view
                // instead draws the starfield belonging to the current planet.
                if ( this.ShowGalaxyView )
                {
                    this.ApplyNoZoomTransform();
                    Starfield.RenderGalaxyView( this.renderer, false );
                }
                else
                {
                    // Falls back to the game-wide starfield style and is overridden by the
                    // planet's own style when a planet is set.
                    int starfieldStyle = this.BaseStarfieldStyle;
                    if ( this.LocalCurrentPlanetNonSim != null )
                        starfieldStyle = this.LocalCurrentPlanetNonSim.StarfieldStyle;
                    // hasCloaker and the starfield call read LocalCurrentPlanetNonSim directly, so
                    // the starfield is drawn only when a current planet is set.
                    bool hasCloaker = this.LocalCurrentPlanetNonSim != null && LocalCurrentPlanetNonSim.FgPlanetaryCloakers.Count > 0 && Instance.currentVisNonSim != FoWVisibilityType.WormholesOnly;
                    // Passes the planet's destroyed state, its display-only rotation and its
                    // offroad flag so the starfield can reflect them.
                    if ( this.LocalCurrentPlanetNonSim != null )
                        Starfield.RenderStarfield( this.renderer, starfieldStyle, false, hasCloaker, this.LocalCurrentPlanetNonSim.IsDestroyed, this.LocalCurrentPlanetNonSim.PlanetRotationDegreesNonSim, LocalCurrentPlanetNonSim.IsOffroad );
                }

                // Draws two horizontal zoom-indicator bands in screen units, only in planet view.
                if ( !this.ShowGalaxyView ) //these are the building indicator lines
                {
                    this.ApplyNoZoomTransform();
                    // Band size grows as the view zooms out relative to MaxZoom. Example: MaxZoom
                    // divided by Zoom equal to 2 gives 2 * 40 = 80; at Zoom equal to MaxZoom it is
                    // 40.
                    int indicatorBoxLines = ( ( MaxZoom / Zoom ) * 40 ).IntValue;
                    this.renderer.DrawLineHorizontal( 0, ViewportBaseWidth, indicatorBoxLines - 1, indicatorBoxLines, ColorMath.ZoomIndicator, DrawIn.ScreenUnits, DrawLayer.ZoomIndicator );
                    // Uses the same value measured up from ViewportBaseHeight, so the two bands
                    // mirror each other at the top and bottom of the screen.
                    this.renderer.DrawLineHorizontal( 0, ViewportBaseWidth, ViewportBaseHeight - ( indicatorBoxLines - 1 ), indicatorBoxLines, ColorMath.ZoomIndicator, DrawIn.ScreenUnits, DrawLayer.ZoomIndicator );
                }

                #endregion

                #region Setup
                // Far edges of the viewport in game units. Culling tests below skip an object only
                // when its display bounds lie wholly outside the viewport. Example: ViewportX 1000
                // and ViewportWidth 800 give viewportMaxX 1800, so bounds with X 1850 or with
                // Right 990 are skipped while Right 1005 is kept.
                int viewportMaxX = this.ViewportX + this.ViewportWidth;
                int viewportMaxY = this.ViewportY + this.ViewportHeight;

                // selectedObjs is rebuilt every frame, by the planet-view unit passes or the
                // galaxy-view loop. If neither runs it stays empty, and the UI section then finds
                // no building object and disables the selection-based buttons.
                this.selectedObjs.Clear();

                #endregion

                #region Foreground Objects
                // The whole planet-view foreground, from range circles to placement previews,
                // needs a current planet and is skipped in galaxy view.
                if ( this.LocalCurrentPlanetNonSim != null && !this.ShowGalaxyView )
                {
                    this.ApplyZoomTransform();

                    //gravwell range display, if on
                    if ( !Instance.GameSettings.DisableGravWellDisplay )
                    {
                        // The grav-well circles are positioned in screen space, so the no-zoom
                        // transform is applied around them and the zoom transform is restored
                        // afterwards.
                        this.ApplyNoZoomTransform();
                        ZenmevelPoint viewportCenter = Instance.PointToCursor( 0, 0 ); //has to be zero because they want it with no screen transform applied
                        // Outer circle radius: 80000 / 512 = 156.25, scaled by the current zoom,
                        // drawn around the viewport centre.
                        FInt buildRadius = (FInt)80000 / (FInt)512;
                        buildRadius *= Instance.Zoom;
                        this.renderer.DrawImageScaled( Circle.RangeImage, viewportCenter.X, viewportCenter.Y, ColorMath.MainDisplayCanMoveWithoutPenaltyCircle, ShaderType.Normal, Circle.OneEighthRotationDegreesFloatNonSim, buildRadius.ToFloatNonSim(), DrawFrom.CenterScreen, DrawLayer.PlanetBuildRadii );

                        // Inner circle radius: 60000 / 512 = 117.1875, scaled by the same zoom, so
                        // the inner circle is always three quarters of the outer one.
                        FInt innerBuildRadius = (FInt)60000 / (FInt)512;
                        innerBuildRadius *= Instance.Zoom;
                        this.renderer.DrawImageScaled( Circle.RangeImage, viewportCenter.X, viewportCenter.Y, ColorMath.MainDisplayCanBuildCircle, ShaderType.Normal, Circle.OneEighthRotationDegreesFloatNonSim, innerBuildRadius.ToFloatNonSim(), DrawFrom.CenterScreen, DrawLayer.PlanetBuildRadii );
                        // Restores the zoom transform that was applied before the grav-well block.
                        this.ApplyZoomTransform();
                    }

                    // allUnitLists is the per-planet array of unit lists walked by every unit pass
                    // below; each pass loops over every list and every unit inside it.
                    List<ForegroundObject>[] allUnitLists = this.LocalCurrentPlanetNonSim.AllUnitLists;
                    PlanetUnitRollup team0 = this.LocalCurrentPlanetNonSim.TeamUnits[ 0 ];
                    // ShowRanges gates both the counter-shot and the attack-range passes. The
                    // selection-rectangle key doubles as the switch for showing ranges of units
                    // the local side does not own.
                    bool showRanges = this.ActiveKeyBinds[ (int)KeyBind.ShowRanges ];
                    bool showRangesOfOthers = this.ActiveKeyBinds[ (int)KeyBind.SelectionRectangle ];
                    // Clears the per-frame range-drawing state before any range circle is drawn
                    // this frame.
                    ForegroundObject.ResetRangeDrawingData();

                    #region Counter-shot ranges
                    // Counter-shot ranges come only from the human-allied counter-shooter list of
                    // team slot 0.
                    if ( showRanges )
                    {
                        this.ApplyZoomTransform();
                        // While placing ships every allied counter-shooter range is drawn so the
                        // player can see coverage around the placement; otherwise only selected or
                        // hovered ones are.
                        bool isPlacingShips = this.InputMode == InputMode.ShipPlacement;
                        for ( int i = 0; i < team0.HumanRenderAlliedCounterShooters.Count; i++ )
                        {
                            ForegroundObject obj = team0.HumanRenderAlliedCounterShooters[ i ];
                            if ( !isPlacingShips )
                            {
                                // With ShowAllAppliedRanges held, only selected shooters qualify
                                // and hovering alone is not enough.
                                if ( this.ActiveKeyBinds[ (int)KeyBind.ShowAllAppliedRanges ] )
                                {
                                    if ( !obj.IsSelectedNonSim )
                                        continue;
                                }
                                else
                                {
                                    // Without that key a shooter shows its range if it is either
                                    // hovered or selected.
                                    if ( !obj.CursorIsOver && !obj.IsSelectedNonSim )
                                        continue;
                                }
                            }
                            obj.RenderCounterShotRange( this.renderer, true );
                        }
                        // During placement, force fields are added too, but one that has finished
                        // building and is switched on is skipped; only ones still self-building or
                        // currently off are drawn.
                        if ( isPlacingShips )
                        {
                            for ( int i = 0; i < team0.HumanRenderAlliedAllForceFields.Count; i++ )
                            {
                                ForegroundObject obj = team0.HumanRenderAlliedAllForceFields[ i ];
                                if ( !obj.IsSelfBuilding && obj.IsForceFieldOn )
                                    continue;
                                obj.RenderCounterShotRange( this.renderer, true );
                            }
                        }
                    }
                    #endregion

                    #region Context menu destination markers
                    // Markers for the context menu's destination and circle points, drawn in
                    // screen space.
                    if ( ContextMenuWindow.Instance.ShouldDrawDestination )
                    {
                        this.ApplyNoZoomTransform();
                        // While the destination is being set, the live mouse position is used;
                        // otherwise the stored world point is converted to screen space, and an
                        // empty stored point falls back to (0, 0), which then goes through the
                        // same emptiness test before drawing.
                        ZenmevelPoint destinationScreenPoint = ContextMenuWindow.Instance.IsSettingDestination ? ZenmevelMouseInput.NonGUIInstance.ScreenPoint :
                            ( !Mat.IsPointEmpty( ContextMenuWindow.Instance.DestinationPoint ) ? Instance.PointToCursor( ContextMenuWindow.Instance.DestinationPoint ) : ZenmevelPoint.Create( 0, 0 ) );
                        if ( !Mat.IsPointEmpty( destinationScreenPoint ) )
                        {
                            // A blue X with arms 24 units from the centre, so 48 units across,
                            // drawn as two crossing diagonals.
                            int crossSize = 24;
                            this.renderer.DrawLineAngled( destinationScreenPoint.X - crossSize, destinationScreenPoint.Y - crossSize, destinationScreenPoint.X + crossSize, destinationScreenPoint.Y + crossSize, 2f, ColorMath.Blue, DrawIn.ScreenUnits, DrawLayer.ShipHudLinesBySeries );
                            this.renderer.DrawLineAngled( destinationScreenPoint.X + crossSize, destinationScreenPoint.Y - crossSize, destinationScreenPoint.X - crossSize, destinationScreenPoint.Y + crossSize, 2f, ColorMath.Blue, DrawIn.ScreenUnits, DrawLayer.ShipHudLinesBySeries );
                        }
                        // Same selection rule as the destination: live mouse while setting, stored
                        // point converted to screen space, or the (0, 0) fallback.
                        ZenmevelPoint circleScreenPoint = ContextMenuWindow.Instance.IsSettingPointOnCircle ? ZenmevelMouseInput.NonGUIInstance.ScreenPoint :
                            ( !Mat.IsPointEmpty( ContextMenuWindow.Instance.PointOnCircle ) ? Instance.PointToCursor( ContextMenuWindow.Instance.PointOnCircle ) : ZenmevelPoint.Create( 0, 0 ) );
                        if ( !Mat.IsPointEmpty( circleScreenPoint ) )
                        {
                            // The circle point gets a smaller orange X, 24 units across.
                            int crossSize = 12;
                            this.renderer.DrawLineAngled( circleScreenPoint.X - crossSize, circleScreenPoint.Y - crossSize, circleScreenPoint.X + crossSize, circleScreenPoint.Y + crossSize, 2f, ColorMath.Orange, DrawIn.ScreenUnits, DrawLayer.ShipHudLinesBySeries );
                            this.renderer.DrawLineAngled( circleScreenPoint.X + crossSize, circleScreenPoint.Y - crossSize, circleScreenPoint.X - crossSize, circleScreenPoint.Y + crossSize, 2f, ColorMath.Orange, DrawIn.ScreenUnits, DrawLayer.ShipHudLinesBySeries );
                            // Joins the circle point to the destination with a thinner orange
                            // line, only when both points are present.
                            if ( !Mat.IsPointEmpty( destinationScreenPoint ) )
                                this.renderer.DrawLineAngled( circleScreenPoint.X, circleScreenPoint.Y, destinationScreenPoint.X, destinationScreenPoint.Y, 1.5f, ColorMath.Orange, DrawIn.ScreenUnits, DrawLayer.ShipHudLinesBySeries );
                        }
                    }
                    #endregion

                    #region Wormholes and junk
                    // Space junk is hidden when only wormholes are visible or when the player
                    // turned junk display off.
                    if ( currentVisNonSim != FoWVisibilityType.WormholesOnly && !this.GameSettings.DisableJunkRockDisplay )
                    {
                        this.ApplyZoomTransform();
                        for ( int i = 0; i < this.LocalCurrentPlanetNonSim.FgOther.Count; i++ )
                        {
                            OtherObject obj = this.LocalCurrentPlanetNonSim.FgOther[ i ];
                            // DidRender is reset before culling so an object that left the screen
                            // since the last frame is not treated as drawn by later passes.
                            ZenmevelRectangle bounds = obj.CalculateDisplayBounds();
                            obj.DidRender = false;
                            if ( bounds.Right < ViewportX || bounds.Bottom < ViewportY || bounds.X > viewportMaxX || bounds.Y > viewportMaxY )
                                continue;
                            obj.DidRender = true;
                            obj.Render( this.renderer, DrawLayer.SpaceTrashBySeriesSorted );
                        }
                    }

                    // doAIAbove is the reveal key XORed with the wormhole-names setting. Example:
                    // key held and setting on gives false. topGlowAddLayer follows the key only,
                    // so the two can disagree.
                    bool doAIAbove = this.ActiveKeyBinds[ (int)KeyBind.TemporarilyRevealAIVisual ];
                    DrawLayer topGlowAddLayer = this.ActiveKeyBinds[ (int)KeyBind.TemporarilyRevealAIVisual ] ? DrawLayer.SpaceTrashBySeriesSortedAbove : DrawLayer.SpaceTrashBySeriesSorted;
                    if ( this.GameSettings.AlwaysDisplayWormholeNamesTopmost )
                        doAIAbove = !doAIAbove;

                    // Far zoom draws with the no-zoom transform for both passes below that use
                    // FarZoomImage; near zoom uses the zoom transform.
                    if ( this.renderer.IsFarZoom )
                        this.ApplyNoZoomTransform();
                    else
                        this.ApplyZoomTransform();

                    //draw the wormholes first, as the units should clip them, and they are smaller, mostly low pri imagery
                    foreach ( OtherObject obj in this.LocalCurrentPlanetNonSim.FgResources )
                    {
                        // First resource pass: only objects that have a far-zoom image. Those
                        // without one are handled by the second pass after the zoom transform is
                        // reapplied, so each resource is considered once per frame.
                        if ( obj.Animator.FarZoomImage == null )
                            continue;
                        ZenmevelRectangle bounds = obj.CalculateDisplayBounds();
                        obj.DidRender = false;
                        if ( bounds.Right < ViewportX || bounds.Bottom < ViewportY || bounds.X > viewportMaxX || bounds.Y > viewportMaxY )
                            continue;
                        // When only wormholes are visible, every non-wormhole resource is culled
                        // and keeps DidRender false.
                        if ( this.currentVisNonSim == FoWVisibilityType.WormholesOnly && !obj.TypeData.IsWormhole )
                            continue;
                        obj.DidRender = true;
                        // Wormholes go on topGlowAddLayer; other resources use the spacy-effects
                        // layer in far zoom and the second trash layer up close.
                        if ( obj.TypeData.Type == ForegroundObjectType.Wormhole )
                            obj.Render( this.renderer, topGlowAddLayer );
                        else
                            obj.Render( this.renderer, this.renderer.IsFarZoom ? DrawLayer.ShipSpacyEffectsBySeries : DrawLayer.SpaceTrash2BySeries );
                    }

                    // AI wormholes are foreground units; their far-zoom image is read from the
                    // unit's immutable data.
                    for ( int i = 0; i < this.LocalCurrentPlanetNonSim.FgAIWormholes.Count; i++ )
                    {
                        ForegroundObject obj = this.LocalCurrentPlanetNonSim.FgAIWormholes[ i ];
                        if ( obj.UnitData.Immutable.Animator.FarZoomImage == null )
                            continue;
                        ZenmevelRectangle bounds = obj.CalculateDisplayBounds();
                        obj.DidRender = false;
                        if ( bounds.Right < ViewportX || bounds.Bottom < ViewportY || bounds.X > viewportMaxX || bounds.Y > viewportMaxY )
                            continue;
                        // Unlike the resource passes, AI wormholes are skipped entirely at
                        // WormholesOnly visibility.
                        if ( this.currentVisNonSim == FoWVisibilityType.WormholesOnly )
                            continue;
                        obj.DidRender = true;
                        // DidRender is set even for objects with a parent ship, but only
                        // parentless ones draw their layer 1 here; the flag still lets their
                        // health bar be drawn in the overlay passes.
                        if ( obj.ParentShip == null )
                            obj.Render( this.renderer, 1, topGlowAddLayer );
                    }

                    // The second resource pass always uses the zoom transform, since these objects
                    // have no far-zoom image.
                    this.ApplyZoomTransform();

                    // Complements the first pass: only objects without a far-zoom image, with the
                    // same culling, visibility and layer choices.
                    foreach ( OtherObject obj in this.LocalCurrentPlanetNonSim.FgResources )
                    {
                        if ( obj.Animator.FarZoomImage != null )
                            continue;
                        ZenmevelRectangle bounds = obj.CalculateDisplayBounds();
                        obj.DidRender = false;
                        if ( bounds.Right < ViewportX || bounds.Bottom < ViewportY || bounds.X > viewportMaxX || bounds.Y > viewportMaxY )
                            continue;
                        if ( this.currentVisNonSim == FoWVisibilityType.WormholesOnly && !obj.TypeData.IsWormhole )
                            continue;
                        obj.DidRender = true;
                        if (obj.TypeData.Type == ForegroundObjectType.Wormhole )
                            obj.Render( this.renderer, topGlowAddLayer );
                        else
                            obj.Render( this.renderer, this.renderer.IsFarZoom ? DrawLayer.ShipSpacyEffectsBySeries : DrawLayer.SpaceTrash2BySeries );
                    }

                    // Text overlays for resources and health bars for AI wormholes, drawn in
                    // screen space and only for objects that passed culling above.
                    if ( this.IsHUDEnabled )
                    {
                        this.ApplyNoZoomTransform();
                        //render the face text overlay things
                        foreach ( OtherObject obj in this.LocalCurrentPlanetNonSim.FgResources )
                        {
                            if ( !obj.DidRender )
                                continue;
                            // Wormholes are skipped here when doAIAbove is true; their overlays
                            // are drawn near the end of the planet view instead, after units and
                            // placement previews.
                            if ( doAIAbove && obj.TypeData.Type == ForegroundObjectType.Wormhole )
                                continue;
                            obj.RenderTextOverlay( this.renderer );
                        }

                        //OK, handle the special wormholes last...
                        for ( int i = 0; i < this.LocalCurrentPlanetNonSim.FgAIWormholes.Count; i++ )
                        {
                            ForegroundObject wormhole = this.LocalCurrentPlanetNonSim.FgAIWormholes[i];
                            if ( !wormhole.DidRender )
                                continue;
                            // Same deferral rule for AI wormholes: their health is drawn in the
                            // later HUD block when doAIAbove is true.
                            if ( doAIAbove && wormhole.UnitData.Immutable.Type == ForegroundObjectType.Wormhole )
                                continue;
                            wormhole.RenderHealth( this.renderer, false );
                        }
                    }

                    //camouflaged units
                    if ( currentVisNonSim != FoWVisibilityType.WormholesOnly && !GameSettings.DisableJunkRockDisplay )
                    {
                        // Camouflaged units are drawn using their camouflage image in the sorted
                        // trash layer, at the renderer's current scale and the unit's display
                        // rotation.
                        this.ApplyZoomTransform();

                        for ( int i = 0; i < allUnitLists.Length; i++ )
                        {
                            List<ForegroundObject> fgObjects = allUnitLists[i];
                            for ( int j = 0; j < fgObjects.Count; j++ )
                            {
                                ForegroundObject obj = fgObjects[j];
                                // Units that are not camouflaged, or that have no camouflage
                                // image, are left to the normal unit passes.
                                if ( !obj.IsCamouflaged )
                                    continue;
                                GameImage camImage = obj.GetCamouflageImage();
                                if ( camImage == null )
                                    continue;
                                ZenmevelRectangle bounds = obj.CalculateDisplayBounds();
                                obj.DidRender = false;
                                if ( bounds.Right < ViewportX || bounds.Bottom < ViewportY || bounds.X > viewportMaxX || bounds.Y > viewportMaxY )
                                    continue;
                                // Under reduced visibility, moving units and modules are hidden,
                                // and a stationary unit shows only if it existed before the last
                                // scouting of its current or cold-storage planet. Example: planet
                                // scouted at second 500, unit existing since second 300 is drawn;
                                // one existing since second 600 is not.
                                if ( currentVisNonSim != FoWVisibilityType.Normal && ( ( obj.UnitData.MoveSpeed > 0 || obj.UnitData.Immutable.ShipType == ShipType.ShipModule ) || ( ( obj.CurrentPlanet == null || obj.ExistedSinceGameSecond > obj.CurrentPlanet.LastScoutedGameSecond ) && ( obj.ColdStoragePlanet == null || obj.ExistedSinceGameSecond > obj.ColdStoragePlanet.LastScoutedGameSecond ) ) ) )
                                    continue;
                                
                                obj.DidRender = true;
                                this.renderer.DrawImageScaled( camImage, obj.LocationCenter.X, obj.LocationCenter.Y, ColorMath.White, ShaderType.Normal, obj.rotationDegreesNonSim, renderer.RenderScale, DrawFrom.CenterGameUnits, DrawLayer.SpaceTrashBySeriesSorted );
                            }
                        }
                    }
                    #endregion

                    #region Effective ranges
                    // Attack ranges are drawn only with the range key held and only at Normal
                    // visibility.
                    if ( showRanges )
                    {
                        if ( this.currentVisNonSim == FoWVisibilityType.Normal )
                        {
                            this.ApplyNoZoomTransform();

                            for ( int z = 0; z < allUnitLists.Length; z++ )
                            {
                                List<ForegroundObject> fgObjects = allUnitLists[z];
                                for ( int i = 0; i < fgObjects.Count; i++ )
                                {
                                    ForegroundObject obj = fgObjects[i];
                                    // With ShowAllAppliedRanges held, a unit qualifies only if it
                                    // or its parent ship is selected.
                                    if ( this.ActiveKeyBinds[ (int)KeyBind.ShowAllAppliedRanges ] )
                                    {
                                        if ( !obj.IsSelectedNonSim && ( obj.ParentShip == null || !obj.ParentShip.IsSelectedNonSim ) )
                                            continue;
                                    }
                                    else
                                    {
                                        // A range is hidden unless the unit or its parent is
                                        // selected, or the selection-rectangle key is held and the
                                        // unit is a minor faction or on a different team from the
                                        // local UI player. Own-team ranges therefore never appear
                                        // just by holding that key.
                                        bool isRangeHidden = !obj.IsSelectedNonSim && ( obj.ParentShip == null || !obj.ParentShip.IsSelectedNonSim ) &&
                                            ( !showRangesOfOthers || ( obj.ActionStatus != ActionStatus.MinorFaction && Player.AreSameTeam( Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ), obj.UnitData.PlayerNumber ) ) );
                                        // Hovering a unit shows its range whatever the rules above
                                        // decided.
                                        if ( isRangeHidden && !obj.CursorIsOver )
                                            continue;
                                    }
                                    // The hover flag is passed through so the range drawing can
                                    // distinguish hovered units.
                                    obj.RenderAttackRange( this.renderer, obj.CursorIsOver );
                                }
                            }
                        }
                    }
                    #endregion

                    #region Foreground Objects
                    // Hover target and the six selection-rectangle counters are rebuilt from
                    // scratch every frame by the unit passes below.
                    this.objectWithCursorOver = null;
                    SelectionRectangleAllMy = 0;
                    SelectionRectangleAllAllied = 0;
                    SelectionRectangleAllEnemy = 0;
                    SelectionRectangleMilitaryMy = 0;
                    SelectionRectangleMilitaryAllied = 0;
                    SelectionRectangleMilitaryEnemy = 0;
                    // The rectangle only counts units once both sides exceed 10; the outline
                    // itself is drawn later whenever the width is above zero.
                    bool selectionRectangleHasWidth = this.SelectionRectangle.Width > 10 && this.SelectionRectangle.Height > 10;

                    //variables for the grouping thing
                    const int GROUP_OUTSIDE_RENDER_BUFFER = 60;
                    // Screen-space clip window for far-zoom icons, 60 units larger than the
                    // viewport on every side. Example: ViewportBaseWidth 1920 allows centres from
                    // -60 to 1980.
                    int minWorkingScreenCenterX = -GROUP_OUTSIDE_RENDER_BUFFER;
                    int minWorkingScreenCenterY = -GROUP_OUTSIDE_RENDER_BUFFER;
                    int maxWorkingScreenCenterX = this.ViewportBaseWidth + GROUP_OUTSIDE_RENDER_BUFFER;
                    int maxWorkingScreenCenterY = this.ViewportBaseHeight + GROUP_OUTSIDE_RENDER_BUFFER;

                    // Grouped-icon path: used only in far zoom with a non-zero grouping distance.
                    // It marks visible units and then hands them to FarZoomIconCombination instead
                    // of drawing each one.
                    if ( this.renderer.IsFarZoom && Instance.GameSettings.IconGroupingDistance != 0 )
                    {
                        for ( int i = 0; i < allUnitLists.Length; i++ )
                        {
                            List<ForegroundObject> fgObjects = allUnitLists[i];

                            for ( int j = 0; j < fgObjects.Count; j++ )
                            {
                                ForegroundObject obj = fgObjects[j];
                                obj.DidRender = false;
                                // Reduced-visibility rule: enemy and minor-faction units are
                                // hidden if they move, are modules, or appeared after the last
                                // scouting of both their current and cold-storage planets.
                                // Own-team units are never hidden by this rule.
                                if ( this.currentVisNonSim != FoWVisibilityType.Normal && ( !Player.AreSameTeam( obj.UnitData.PlayerNumber, Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) ) || obj.ActionStatus == ActionStatus.MinorFaction ) &&
                                    ( ( obj.UnitData.MoveSpeed > 0 || obj.UnitData.Immutable.ShipType == ShipType.ShipModule ) || ( ( obj.CurrentPlanet == null || obj.ExistedSinceGameSecond > obj.CurrentPlanet.LastScoutedGameSecond ) && ( obj.ColdStoragePlanet == null || obj.ExistedSinceGameSecond > obj.ColdStoragePlanet.LastScoutedGameSecond ) ) ) )
                                    continue;
                                // Modules are left out of the grouping, so they keep DidRender
                                // false here.
                                if ( obj.UnitData.Immutable.ShipType == ShipType.ShipModule )//module's don't render in far zoom, so don't include it in the combo thing
                                    continue;

                                if ( this.renderer.IsFarZoom )
                                    obj.WorkingScreenCenter = Instance.PointToCursor( obj.LocationCenter );

                                // Selected units are collected before clipping and are marked as
                                // drawn even when off-screen.
                                if ( obj.IsSelectedNonSim )
                                    this.selectedObjs.Add( obj );
                                else
                                {
                                    //in far zoom, we special case this display so that we can have the icon groups, which require only drawing the ones visible
                                    //so, we have to clip things earlier
                                    if ( this.renderer.IsFarZoom )
                                    {
                                        // Unselected units are clipped on their projected screen
                                        // centre against the enlarged window.
                                        if ( !( obj.WorkingScreenCenter.X >= minWorkingScreenCenterX && obj.WorkingScreenCenter.X <= maxWorkingScreenCenterX && obj.WorkingScreenCenter.Y >= minWorkingScreenCenterY && obj.WorkingScreenCenter.Y <= maxWorkingScreenCenterY ) )
                                            continue;
                                    }
                                    else
                                    {
                                        ZenmevelRectangle bounds = obj.CalculateDisplayBounds();
                                        if ( ( bounds.Right < ViewportX || bounds.Bottom < ViewportY || bounds.X > viewportMaxX || bounds.Y > viewportMaxY ) && !( this.ActiveKeyBinds[ (int)KeyBind.InstantWaypoint ] && obj.DestinationPoint.X >= 0 && Player.AreSameTeam( obj.UnitData.PlayerNumber, Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) ) ) )
                                            continue;
                                    }
                                }
                                obj.DidRender = true;
                            }
                        }

                        // Order matters: group data for this planet is reset, groups are rebuilt
                        // from the DidRender flags just set, then the rectangle counts are
                        // gathered by the grouping code, since this path does not count them
                        // itself.
                        FarZoomIconCombination.ResetIconGroupDataForNextCycle( this.LocalCurrentPlanetNonSim.PlanetNumber );
                        FarZoomIconCombination.UpdateIconGroups( allUnitLists );
                        FarZoomIconCombination.GetSelectionCountsByAllegiance( selectionRectangleHasWidth );
                    }
                    else
                    {
                        for ( int i = 0; i < allUnitLists.Length; i++ )
                        {
                            List<ForegroundObject> fgObjects = allUnitLists[i];

                            for ( int j = 0; j < fgObjects.Count; j++ )
                            {
                                ForegroundObject obj = fgObjects[j];
                                obj.DidRender = false;
                                // Same reduced-visibility rule as the grouped path.
                                if ( this.currentVisNonSim != FoWVisibilityType.Normal && ( !Player.AreSameTeam( obj.UnitData.PlayerNumber, Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) ) || obj.ActionStatus == ActionStatus.MinorFaction ) &&
                                    ( ( obj.UnitData.MoveSpeed > 0 || obj.UnitData.Immutable.ShipType == ShipType.ShipModule ) || ( ( obj.CurrentPlanet == null || obj.ExistedSinceGameSecond > obj.CurrentPlanet.LastScoutedGameSecond ) && ( obj.ColdStoragePlanet == null || obj.ExistedSinceGameSecond > obj.ColdStoragePlanet.LastScoutedGameSecond ) ) ) )
                                    continue;
                                // Counting happens before any screen clipping, so units inside the
                                // rectangle but off-screen are still counted; modules are never
                                // counted.
                                if ( selectionRectangleHasWidth && obj.UnitData.Immutable.ShipType != ShipType.ShipModule )
                                {
                                    if ( Mat.RectIntersectsCircle( this.SelectionRectangle, obj.LocationCenter, obj.UnitData.Immutable.LoneUnitRadius ) )
                                    {
                                        // Minor-faction units count by stance: enemy-to-all and
                                        // AI-ally count as enemy; player-ally and ally-to-all
                                        // count as allied; any other stance is not counted. A unit
                                        // with AttackPower above zero also adds to the matching
                                        // military counter.
                                        if ( obj.ActionStatus == ActionStatus.MinorFaction )
                                        {
                                            switch ( obj.UnitData.Immutable.MinorFactionStance )
                                            {
                                                case MinorFactionStance.EnemyToAll:
                                                case MinorFactionStance.AIAlly:
                                                    this.SelectionRectangleAllEnemy++;
                                                    if ( obj.UnitData.AttackPower > 0 )
                                                        this.SelectionRectangleMilitaryEnemy++;
                                                    break;
                                                case MinorFactionStance.PlayerAlly:
                                                case MinorFactionStance.AllyToAll:
                                                    this.SelectionRectangleAllAllied++;
                                                    if ( obj.UnitData.AttackPower > 0 )
                                                        this.SelectionRectangleMilitaryAllied++;
                                                    break;
                                            }
                                        }
                                        else
                                        {
                                            // A unit owned by exactly the local UI player counts
                                            // as mine; another player on the same team counts as
                                            // allied. Example: a teammate's armed frigate adds one
                                            // to both the all-allied and military-allied counters.
                                            if ( obj.UnitData.PlayerNumber == Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
                                            {
                                                this.SelectionRectangleAllMy++;
                                                if ( obj.UnitData.AttackPower > 0 )
                                                    this.SelectionRectangleMilitaryMy++;
                                            }
                                            else if ( Player.AreSameTeam( obj.UnitData.PlayerNumber, Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) ) )
                                            {
                                                this.SelectionRectangleAllAllied++;
                                                if ( obj.UnitData.AttackPower > 0 )
                                                    this.SelectionRectangleMilitaryAllied++;
                                            }
                                            else
                                            {
                                                // Enemy units that are fully cloaked are left out of
                                                // the counts.
                                                if ( obj.CloakingLevel != CloakingLevel.Full )
                                                {
                                                    this.SelectionRectangleAllEnemy++;
                                                    if ( obj.UnitData.AttackPower > 0 )
                                                        this.SelectionRectangleMilitaryEnemy++;
                                                }
                                            }
                                        }
                                    }
                                }
                                // In far zoom, modules stop here after being counted; they are
                                // neither clipped, hover-tested nor marked drawn.
                                if ( this.renderer.IsFarZoom && obj.UnitData.Immutable.ShipType == ShipType.ShipModule )
                                    continue; //no reason to do this for modules, which never render on their own
                                if ( this.renderer.IsFarZoom )
                                    obj.WorkingScreenCenter = Instance.PointToCursor( obj.LocationCenter );
                                // Selected units skip clipping and go straight to the hover test
                                // and drawing.
                                if ( obj.IsSelectedNonSim )
                                    this.selectedObjs.Add( obj );
                                else
                                {
                                    //tricky! this also sets the cursor is over value so we have to do this for every unit
                                    //in far zoom, we special case this display so that we can have the icon groups, which require only drawing the ones visible
                                    //so, we have to clip things earlier...but differently than for the combination above, because we need to set the cursor is over value here
                                    if ( this.renderer.IsFarZoom )
                                    {
                                        // Far-zoom clipping on screen centre, as in the grouped
                                        // path, but here the unit still reaches the hover test
                                        // below if it survives.
                                        if ( !( obj.WorkingScreenCenter.X >= minWorkingScreenCenterX && obj.WorkingScreenCenter.X <= maxWorkingScreenCenterX && obj.WorkingScreenCenter.Y >= minWorkingScreenCenterY && obj.WorkingScreenCenter.Y <= maxWorkingScreenCenterY ) )
                                            continue;
                                    }
                                    else
                                    {
                                        ZenmevelRectangle bounds = obj.CalculateDisplayBounds();
                                        // Near zoom keeps a unit if its bounds touch the viewport,
                                        // or if the show-all-destinations key is held and it is a
                                        // same-team unit with a destination whose X is zero or
                                        // more.
                                        if ( !( bounds.Right < ViewportX || bounds.Bottom < ViewportY || bounds.X > viewportMaxX || bounds.Y > viewportMaxY ) || ( this.ActiveKeyBinds[ (int)KeyBind.ShowAllDestinations ] && obj.DestinationPoint.X >= 0 && Player.AreSameTeam( obj.UnitData.PlayerNumber, Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) ) ) )
                                        { //even if not on screen, show units with pending destinations
                                        }
                                        else
                                            continue;
                                    }
                                }
                                // Runs for every kept unit so CursorIsOver is fresh before the
                                // drawing and hover-resolution loop reads it.
                                obj.SetCursorIsOver( this.renderer.IsFarZoom, true );
                                obj.DidRender = true;
                            }
                        }
                    }

                    // In grouped mode, ship-to-ship lines come first and then the icon groups; the
                    // per-unit layer passes below are not used.
                    if ( this.renderer.IsFarZoom && Instance.GameSettings.IconGroupingDistance != 0 )
                    {
                        this.RenderShipToShipLines( allUnitLists );

                        FarZoomIconCombination.RenderIconGroups( this.renderer );
                    }
                    else
                    {
                        // Non-grouped drawing uses the no-zoom transform in far zoom and the zoom
                        // transform up close, and a layer choice that matches.
                        if ( this.renderer.IsFarZoom )
                            this.ApplyNoZoomTransform();
                        else
                            this.ApplyZoomTransform();
                        DrawLayer characterBelowLayer = this.renderer.IsFarZoom ? DrawLayer.ShipCharacterBelowFar : DrawLayer.ShipCharacterBelow;

                        for ( int i = 0; i < allUnitLists.Length; i++ )
                        {
                            List<ForegroundObject> fgObjects = allUnitLists[i];
                            for ( int j = 0; j < fgObjects.Count; j++ )
                            {
                                ForegroundObject obj = fgObjects[j];
                                if ( !obj.DidRender )
                                    continue;

                                // Only top-level units draw here; modules are drawn through their
                                // parent so they follow it. Layer 0 of each parent and its modules
                                // goes out before any layer 1 or 2.
                                if ( obj.ParentShip == null ) //we don't show modules in far zoom, because they never show without their parent
                                {
                                    obj.Render( this.renderer, 0, characterBelowLayer );
                                    // Modules are added for layer 0 only up close; null entries in
                                    // the module array are skipped.
                                    if ( !this.renderer.IsFarZoom && obj.Modules != null )
                                    {
                                        foreach ( ForegroundObject module in obj.Modules )
                                            if ( module != null )
                                                module.Render( this.renderer, 0, characterBelowLayer );
                                    }
                                }

                                // Resolves which hovered object gets the cursor. The first hovered
                                // object is kept and a later one replaces it only in the cases
                                // below.
                                if ( obj.CursorIsOver )
                                {
                                    if ( this.objectWithCursorOver == null )
                                        this.objectWithCursorOver = obj;
                                    else
                                    {
                                        // A module already held up close is never replaced.
                                        // Otherwise a module up close always wins, and a later
                                        // hovered object replaces the current one when the current
                                        // one is same-team. Example: friendly ship then enemy ship
                                        // leaves the enemy; enemy then friendly keeps the enemy.
                                        if ( this.renderer.IsFarZoom || this.objectWithCursorOver.UnitData.Immutable.ShipType != ShipType.ShipModule )
                                        {
                                            if ( !this.renderer.IsFarZoom && obj.UnitData.Immutable.ShipType == ShipType.ShipModule )
                                                this.objectWithCursorOver = obj;
                                            else if ( Player.AreSameTeam( this.objectWithCursorOver.UnitData.PlayerNumber, Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) ) )
                                                this.objectWithCursorOver = obj;
                                        }
                                    }
                                }
                            }
                        }

                        // Ship-to-ship lines are issued after layer 0 and before layers 1 and 2 of
                        // the units.
                        this.RenderShipToShipLines( allUnitLists );
                        // Reapplied because the line drawing may have changed the transform.
                        if ( this.renderer.IsFarZoom )
                            this.ApplyNoZoomTransform();
                        else
                            this.ApplyZoomTransform();

                        for ( int i = 0; i < allUnitLists.Length; i++ )
                        {
                            List<ForegroundObject> fgObjects = allUnitLists[i];
                            for ( int j = 0; j < fgObjects.Count; j++ )
                            {
                                ForegroundObject obj = fgObjects[j];
                                if ( !obj.DidRender )
                                    continue;
                                // Layers 1 and 2 for parents and their non-null modules; unlike
                                // layer 0, modules here are drawn whether or not the view is in
                                // far zoom.
                                if ( obj.ParentShip == null )
                                {
                                    obj.Render( this.renderer, 1, characterBelowLayer );
                                    obj.Render( this.renderer, 2, characterBelowLayer );
                                    if ( obj.Modules != null )
                                    {
                                        foreach ( ForegroundObject module in obj.Modules )
                                            if ( module != null )
                                            {
                                                module.Render( this.renderer, 1, characterBelowLayer );
                                                module.Render( this.renderer, 2, characterBelowLayer );
                                            }
                                    }
                                }
                            }
                        }
                    }
                    this.RenderOtherMoving();
                    // Health bars need the HUD. Grouped mode draws one bar per icon group;
                    // otherwise every drawn unit gets its bar.
                    if ( this.IsHUDEnabled )
                    {
                        if ( this.renderer.IsFarZoom && Instance.GameSettings.IconGroupingDistance != 0 )
                        {
                            FarZoomIconCombination.RenderIconGroupHealthBars( this.renderer );
                        }
                        else
                        {
                            // Two full passes so every bar background is issued before any bar:
                            // with a single interleaved pass, a later unit's background could
                            // cover an earlier unit's bar.
                            this.ApplyNoZoomTransform();

                            //render the black bg for the health thing
                            for ( int i = 0; i < allUnitLists.Length; i++ )
                            {
                                List<ForegroundObject> fgObjects = allUnitLists[i];
                                for ( int j = 0; j < fgObjects.Count; j++ )
                                {
                                    ForegroundObject obj = fgObjects[j];
                                    if ( !obj.DidRender )
                                        continue;
                                    obj.RenderHealth( this.renderer, true );
                                }
                            }

                            //and to actually render the health stuff
                            this.ApplyNoZoomTransform();
                            for ( int i = 0; i < allUnitLists.Length; i++ )
                            {
                                List<ForegroundObject> fgObjects = allUnitLists[i];
                                for ( int j = 0; j < fgObjects.Count; j++ )
                                {
                                    ForegroundObject obj = fgObjects[j];
                                    if ( !obj.DidRender )
                                        continue;
                                    obj.RenderHealth( this.renderer, false );
                                }
                            }
                        }
                    }
                    #endregion

                    #region Ship-Based Force Fields

                    // Ship-based force fields are drawn for every unit carrying one, without a
                    // DidRender check; the viewport extents are passed as max Y then max X.
                    this.ApplyZoomTransform();

                    for ( int i = 0; i < allUnitLists.Length; i++ )
                    {
                        List<ForegroundObject> fgObjects = allUnitLists[i];
                        for ( int j = 0; j < fgObjects.Count; j++ )
                        {
                            ForegroundObject obj = fgObjects[j];
                            if ( !obj.UnitData.Immutable.IsShipBasedForceField )
                                continue;
                            // Under reduced visibility only force fields of same-team,
                            // non-minor-faction units are drawn.
                            if ( this.currentVisNonSim != FoWVisibilityType.Normal && !( Player.AreSameTeam( obj.UnitData.PlayerNumber, Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) ) && obj.ActionStatus != ActionStatus.MinorFaction ) )
                                continue;
                            obj.RenderForceField( this.renderer, false, viewportMaxY, viewportMaxX );
                        }
                    }

                    // The temporary-invincibility and generator passes below both use the zoom
                    // transform.
                    this.ApplyZoomTransform();

                    //temporary things, like invincible forcefields
                    for ( int i = 0; i < allUnitLists.Length; i++ )
                    {
                        List<ForegroundObject> fgObjects = allUnitLists[i];
                        for ( int j = 0; j < fgObjects.Count; j++ )
                        {
                            ForegroundObject obj = fgObjects[j];
                            // A temporary invincibility field is drawn with the flag true and uses
                            // the same visibility rule. It does not skip the rest of the loop
                            // body, so the same unit can also get its normal force field below.
                            if ( obj.GetHasTemporaryInvincibility() )
                            {
                                if ( this.currentVisNonSim != FoWVisibilityType.Normal && !( Player.AreSameTeam( obj.UnitData.PlayerNumber, Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) ) && obj.ActionStatus != ActionStatus.MinorFaction ) )
                                { } else
                                    obj.RenderForceField( this.renderer, true, viewportMaxY, viewportMaxX );
                            }

                            // Only units that create a force field or carry an exo-shield type
                            // reach the normal ring; ship-based ones were already handled by the
                            // pass above.
                            if ( !( obj.UnitData.Immutable.CreatesForceField || obj.UnitData.Immutable.ExoShieldShipType != ShipType.None ) || obj.UnitData.Immutable.IsShipBasedForceField )
                                continue; //ship based ones don't have a shield ring when off, as they are attached to other units
                            if ( currentVisNonSim != FoWVisibilityType.Normal && !( Player.AreSameTeam(obj.UnitData.PlayerNumber, Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) ) && obj.ActionStatus != ActionStatus.MinorFaction ) )
                                continue;
                            obj.RenderForceField( this.renderer, false, viewportMaxY, viewportMaxX );
                        }
                    }
                    #endregion

                    #region On-top-of-everything-else stuff

                    // Flares are skipped when there are none or when the disable-flares key is
                    // held.
                    if ( this.LocalCurrentPlanetNonSim.Flares.Count > 0 && !this.ActiveKeyBinds[ (int)KeyBind.DisableAllFlares ] )
                    {
                        this.ApplyNoZoomTransform();
                        foreach ( Flare flare in this.LocalCurrentPlanetNonSim.Flares )
                        {
                            // Only flares fired by a player on the local UI player's team are
                            // shown.
                            if ( !Player.AreSameTeam( flare.FromPlayer, Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) ) )
                                continue;
                            flare.Render( this.renderer );
                        }
                    }
                    #endregion

                    #region Post-UI

                    //have the attrition thing go above UI stuff a bit, since it only shows up in the opponents colors anyway - and honestly should be screen wide, not just on the main thing
                    if ( this.currentVisNonSim == FoWVisibilityType.Normal && this.LocalCurrentPlanetNonSim != null && LocalCurrentPlanetNonSim.TeamUnits[ 0 ].EnemyAttritionEmitters.Count > 0 )
                    {
                        // Enemy attrition overlay, shown only at Normal visibility when team slot
                        // 0 sees enemy attrition emitters.
                        this.ApplyNoZoomTransform();
                        // Advances the cycling attrition colour once per drawn frame; the overlay
                        // uses that colour at alpha 80.
                        attritionColors.Update();
                        this.renderer.DrawLineVertical( ViewportBaseWidth / 2, 0, ViewportBaseWidth, ViewportBaseWidth, ColorMath.FromARGB( 80, attritionColors.CurrentColor ), DrawIn.ScreenUnits, DrawLayer.DarknessAndGlows );
                    }

                    // Fog overlay in the FogOfWar colour whenever visibility is reduced in planet
                    // view.
                    if ( !this.ShowGalaxyView && this.currentVisNonSim != FoWVisibilityType.Normal )
                    {
                        this.ApplyNoZoomTransform();
                        int crossX = this.ViewportBaseWidth / 2;
                        this.renderer.DrawLineHorizontal( 0, ViewportBaseWidth, crossX, crossX + 10, ColorMath.FogOfWar, DrawIn.ScreenUnits, DrawLayer.DarknessAndGlows );
                    }

                    // Placement preview runs only in ship-placement mode with a template that has
                    // at least one placement whose first type is not None. It validates the
                    // template, then draws ranges, build radius and tinted icons.
                    if ( this.InputMode == InputMode.ShipPlacement && this.ShipPlacementConstructionTemplate != null && this.ShipPlacementConstructionTemplate.UnitPlacements.Count > 0 && this.ShipPlacementConstructionTemplate.UnitPlacements[ 0 ].RightItem != ForegroundObjectType.None )
                    {
                        // relatedPlayer is reassigned only in the UI setup further down, so the
                        // player and its unit types used here come from the previous call of this
                        // method.
                        Player placingPlayer = this.players[this.relatedPlayer];

                        // SnappedCursorPosition takes the raw world position of the mouse each
                        // frame.
                        this.SnappedCursorPosition = ZenmevelMouseInput.NonGUIInstance.WorldPoint;
                        // Validation is cached on the placement point and redone only when the
                        // point changes. When a harvester snaps to a capsule, the stored point
                        // becomes the capsule centre, which differs from the cursor, so validation
                        // then reruns every frame.
                        if ( this.LastShipPlacementModePoint != this.SnappedCursorPosition )
                        {
                            this.LastShipPlacementModePoint = this.SnappedCursorPosition;
                            this.LastShipPlacementModeHarvestPoint = null;
                            this.LastShipPlacementModeRed = false;
                            this.LastShipPlacementModeRedReason = "";
                            // Supply check: red when there is no building object, or when it has
                            // no supply, its planet (if any) has none, and it does not supply
                            // itself. Example: a constructor on an unsupplied planet without
                            // self-supply turns the preview red.
                            if ( buildingObject == null || ( !this.buildingObject.HasSupply && ( this.buildingObject.CurrentPlanet == null || !this.buildingObject.CurrentPlanet.TeamUnits[0].PlanetHasSupply ) && !this.buildingObject.UnitData.Immutable.ProvidesSelfSupply ) )
                            {
                                this.LastShipPlacementModeRed = true;
                                this.LastShipPlacementModeRedReason = Language.Place_Supply;
                            }

                            // One pass per template placement. The red flag and reason are shared
                            // and never reset inside the loop, so once one placement fails the
                            // later checks are skipped and the first reason stands.
                            foreach ( RefPair<ZenmevelPoint,ForegroundObjectType> placement in ShipPlacementConstructionTemplate.UnitPlacements )
                            {
                                ForegroundUnitType unitType = players[ relatedPlayer ].UnitTypes[ (int)placement.RightItem ];
                                ForegroundObject unitData = DatabaseContent.FgPrototypes[ (int)placement.RightItem ];
                                // Each placement sits at an offset from the shared base point.
                                // Example: base (1000, 2000) with offset (-150, 75) gives (850,
                                // 2075).
                                ZenmevelPoint finalPoint = ZenmevelPoint.Create( this.LastShipPlacementModePoint.X + placement.LeftItem.X, this.LastShipPlacementModePoint.Y + placement.LeftItem.Y );

                                if ( !LastShipPlacementModeRed )
                                {
                                    // Types destroyed with the command station need a current
                                    // planet whose orbital command station belongs to the local UI
                                    // player's team.
                                    if ( unitType.Immutable.IsDestroyedWithCommandStation )
                                    {
                                        if ( this.LocalCurrentPlanetNonSim == null || this.LocalCurrentPlanetNonSim.OrbitalCommandStation == null 
                                             || !Player.AreSameTeam(
                                                 LocalCurrentPlanetNonSim.OrbitalCommandStation.UnitData.PlayerNumber,
                                                 Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) ) )
                                        {
                                            this.LastShipPlacementModeRed = true;
                                            this.LastShipPlacementModeRedReason = Language.Current.GetValue( "CannotBeBuiltOnEnemyOrNeutralPlanet" );
                                        }
                                    }
                                }

                                if ( !this.LastShipPlacementModeRed ) //generally you don't need to test these twice
                                {
                                    // The player-level build rule writes its reason straight into
                                    // LastShipPlacementModeRedReason through the out parameter.
                                    this.LastShipPlacementModeRed = !placingPlayer.CanBuildTypeOnPlanet( unitType, this.LocalCurrentPlanetNonSim, out this.LastShipPlacementModeRedReason );

                                    //need to happen after currentPlanet has been determined, obviously
                                    if ( !this.LastShipPlacementModeRed && ( buildingObject == null || !buildingObject.UnitData.Immutable.IgnoreMustBeBuiltWithinLimitsIfThisIsConstructor ) && unitType.Immutable.MustBeBuiltWithinThisDistanceOfDesignatedTypes > 0 )
                                    {
                                        // Distance rules apply only when the type has a positive
                                        // required distance and the building object does not
                                        // ignore such limits. The constructor rule needs a
                                        // building object within that distance of the final point.
                                        if ( unitType.Immutable.MustBeBuiltWithinCertainDistanceOfConstructor )
                                        {
                                            if ( this.buildingObject == null || Mat.ApproxDistanceBetweenPointsFast( buildingObject.LocationCenter, finalPoint, unitType.Immutable.MustBeBuiltWithinThisDistanceOfDesignatedTypes ) > unitType.Immutable.MustBeBuiltWithinThisDistanceOfDesignatedTypes )
                                            {
                                                this.LastShipPlacementModeRed = true;
                                                this.LastShipPlacementModeRedReason = Language.Current.GetValue( "MustBeBuiltWithinRangeOfConstructor" );
                                            }
                                        }
                                        if ( !this.LastShipPlacementModeRed )
                                        {
                                            // The type list is satisfied by any single listed type
                                            // within range of the final point; the search stops at
                                            // the first match.
                                            if ( unitType.Immutable.MustBeBuiltWithinCertainDistanceOfOneOfTheseTypes != null )
                                            {
                                                bool gotModuleHostTypeMatch = false;
                                                for ( int i = 0; i < unitType.Immutable.MustBeBuiltWithinCertainDistanceOfOneOfTheseTypes.Length; i++ )
                                                {
                                                    if ( Instance.LocalCurrentPlanetNonSim.HasAnyOfTypeWithinDistanceOfPoint( unitType.Immutable.MustBeBuiltWithinCertainDistanceOfOneOfTheseTypes[ i ], unitType.Immutable.MustBeBuiltWithinThisDistanceOfDesignatedTypes, finalPoint ) )
                                                    {
                                                        gotModuleHostTypeMatch = true;
                                                        break;
                                                    }
                                                }
                                                if ( !gotModuleHostTypeMatch )
                                                {
                                                    this.LastShipPlacementModeRed = true;
                                                    this.LastShipPlacementModeRedReason = Language.Current.GetValue( "MustBeBuiltWithinRangeOfRequiredType" );
                                                }
                                            }
                                        }
                                    }
                                }

                                if ( !LastShipPlacementModeRed )
                                {
                                    // A shadow capacitor cost needs a building object whose player
                                    // has at least that much stored; with no building object it
                                    // always fails.
                                    if ( unitType.Immutable.ShadowCapacitorCost > 0 )
                                    {
                                        if ( buildingObject == null || unitType.Immutable.ShadowCapacitorCost > buildingObject.UnitData.Player.StoredShadowCapacitor )
                                        {
                                            LastShipPlacementModeRed = true;
                                            LastShipPlacementModeRedReason = Language.Current.GetValue( "InsufficientShadowCapacitor" );
                                        }
                                    }
                                }

                                if ( !LastShipPlacementModeRed )
                                {
                                    // Metal harvesters of all three tiers must snap to an energy
                                    // capsule within 600 of the final point that has no harvester
                                    // centred on it.
                                    if ( unitType.Immutable.Type == ForegroundObjectType.MetalHarvester || unitType.Immutable.Type == ForegroundObjectType.MetalHarvesterII || unitType.Immutable.Type == ForegroundObjectType.MetalHarvesterIII )
                                    {
                                        this.LastShipPlacementModeHarvestPoint = null; //find one
                                        foreach ( OtherObject capsule in LocalCurrentPlanetNonSim.FgEnergyCapsules )
                                        {
                                            // The distance is stored on the capsule itself so the
                                            // following comparison can read the current best
                                            // capsule's distance.
                                            capsule.MobileData.WorkingDistance = Mat.ApproxDistanceBetweenPointsFast( capsule.LocationCenter, finalPoint, 600 );
                                            if ( capsule.MobileData.WorkingDistance > 600 )
                                                continue;
                                            // Keeps the closest free capsule. Example: A at 200
                                            // but occupied, B at 450 free; whichever order they
                                            // come in, A is never taken and B ends up chosen.
                                            if ( LastShipPlacementModeHarvestPoint != null && LastShipPlacementModeHarvestPoint.MobileData.WorkingDistance < capsule.MobileData.WorkingDistance )
                                                continue;
                                            if ( !Configuration.ObjectInListHasCenterAtLocation( capsule.LocationCenter, this.LocalCurrentPlanetNonSim.FgMetalHarvesters ) )
                                                LastShipPlacementModeHarvestPoint = capsule;
                                        }
                                        // No capsule in range means red with the harvester reason;
                                        // a found capsule moves the shared base point to its
                                        // centre, which shifts the final points of later
                                        // placements and of every preview loop below.
                                        LastShipPlacementModeRed = LastShipPlacementModeHarvestPoint == null;
                                        if ( LastShipPlacementModeHarvestPoint != null )
                                            LastShipPlacementModePoint = LastShipPlacementModeHarvestPoint.LocationCenter;
                                        if ( LastShipPlacementModeRed )
                                            LastShipPlacementModeRedReason = Language.Place_Harvester;
                                    }
                                }

                                if ( !LastShipPlacementModeRed && unitType.Immutable.Type != ForegroundObjectType.HarvesterExoShield )
                                {
                                    if ( !LastShipPlacementModeRed )
                                    {
                                        if ( unitType.Immutable.Type == ForegroundObjectType.MetalHarvester || unitType.Immutable.Type == ForegroundObjectType.MetalHarvesterII || unitType.Immutable.Type == ForegroundObjectType.MetalHarvesterIII )
                                        {
                                            // Harvesters may not overlap command posts, tested at
                                            // the snapped capsule centre when one was found, with
                                            // a buffer argument of 60.
                                            LastShipPlacementModeRed = Configuration.ObjectCollidesWithList( LastShipPlacementModeHarvestPoint != null ? LastShipPlacementModeHarvestPoint.LocationCenter : finalPoint, unitType.Immutable.LoneUnitRadius, LocalCurrentPlanetNonSim.CommandPosts, 60, false ) != null;
                                            if ( LastShipPlacementModeRed )
                                                LastShipPlacementModeRedReason = Language.Place_HarvesterBlocked;
                                        }
                                    }
                                }

                                // The shared prototype object is positioned at the final point;
                                // the drawing loops below set it again before they use it.
                                unitData.LocationCenter = finalPoint;

                                if ( !LastShipPlacementModeRed )
                                {
                                    // && binds tighter than ||: red when the ship cap is in use
                                    // and none remains, or when the type uses energy and the
                                    // player's net energy minus buffer is below that use. Example:
                                    // cap reached with UseShipCap on is red whatever the energy.
                                    LastShipPlacementModeRed = !( unitType.GetShipCapRemaining( this.LocalCurrentPlanetNonSim ) > 0 || !this.Options.UseShipCap ) || placingPlayer.GetNetEnergyMinusBuffer() < unitType.EnergyUse && unitType.EnergyUse > 0;
                                    if ( LastShipPlacementModeRed )
                                    {
                                        // A per-planet cap of zero or more shows the
                                        // one-per-planet text; otherwise the resource text is
                                        // shown.
                                        if ( unitType.Immutable.HumanPerPlanetShipCap >= 0 )
                                            LastShipPlacementModeRedReason = Language.Place_OnePerPlanet;
                                        else
                                            LastShipPlacementModeRedReason = Language.Place_Resources;
                                    }
                                }

                                if ( !unitType.Immutable.ShouldNeverBeConsideredForCollisionChecks )
                                {
                                    // Units that take part in collision checks must stay within
                                    // 59000 minus twice their radius of the origin. Example: a
                                    // LoneUnitRadius2X of 200 allows up to 58800.
                                    if ( !LastShipPlacementModeRed && Mat.ApproxDistanceBetweenPointsFast( finalPoint, ZenmevelPoint.Create( 0, 0 ), -1 ) > ( 59000 - unitType.Immutable.LoneUnitRadius2X ) )
                                    {
                                        LastShipPlacementModeRed = true;
                                        LastShipPlacementModeRedReason = Language.Place_Center;
                                    }
                                }

                                if ( !LastShipPlacementModeRed && ( unitType.Immutable.Type == ForegroundObjectType.MetalHarvester || unitType.Immutable.Type == ForegroundObjectType.MetalHarvesterII || unitType.Immutable.Type == ForegroundObjectType.MetalHarvesterIII ) )
                                {
                                    // Harvesters need the planet to be controlled by
                                    // relatedPlayer's team, and fail when the planet already has
                                    // at least as many harvesters as energy capsules.
                                    LastShipPlacementModeRed = !Player.AreSameTeam( LocalCurrentPlanetNonSim.ControllingPlayer, this.relatedPlayer );
                                    if ( !LastShipPlacementModeRed )
                                    {
                                        if ( unitType.Immutable.Type == ForegroundObjectType.MetalHarvester || unitType.Immutable.Type == ForegroundObjectType.MetalHarvesterII || unitType.Immutable.Type == ForegroundObjectType.MetalHarvesterIII )
                                            LastShipPlacementModeRed = LocalCurrentPlanetNonSim.FgMetalHarvesters.Count >= LocalCurrentPlanetNonSim.FgEnergyCapsules.Count;
                                        if ( LastShipPlacementModeRed )
                                            LastShipPlacementModeRedReason = Language.Place_HarvesterMany;
                                    }
                                    else
                                        LastShipPlacementModeRedReason = Language.Place_HarvesterOther;
                                }

                                ForegroundObject exoPlayerStrippingInPlacementModeHint = null;

                                if ( !LastShipPlacementModeRed )
                                {
                                    // Looks for a player unit the new unit would overlap, passing
                                    // the placing player, type and collision priority so the
                                    // collision helper can apply its own rules.
                                    exoPlayerStrippingInPlacementModeHint = Configuration.ObjectCollidesWithList( finalPoint, unitType.Immutable.LoneUnitRadius, LocalCurrentPlanetNonSim.FgPlayerUnits, false, relatedPlayer, unitType.Immutable.Type, unitType.Immutable.CollisionPriority, false, null );
                                    if ( exoPlayerStrippingInPlacementModeHint != null )
                                    {
                                        // An overlap is allowed for an exo-shield matching the
                                        // host's ship type unless the host already has guarding
                                        // objects, or when the type is built on and consumes the
                                        // host's type; any other overlap is red.
                                        if ( unitType.Immutable.ExoShieldShipType == exoPlayerStrippingInPlacementModeHint.UnitData.Immutable.ShipType )
                                        {
                                            if ( exoPlayerStrippingInPlacementModeHint.GuardingObjects != null && exoPlayerStrippingInPlacementModeHint.GuardingObjects.Count > 0 )
                                                LastShipPlacementModeRed = true; //there already is another exoshield
                                        }
                                        else if ( unitType.Immutable.MustBeBuiltOnAndConsumes == exoPlayerStrippingInPlacementModeHint.UnitData.Immutable.Type )
                                        {
                                        }
                                        else
                                            LastShipPlacementModeRed = true;
                                        if ( LastShipPlacementModeRed )
                                            LastShipPlacementModeRedReason = Language.Place_Coll;
                                    }
                                    else
                                    {
                                        // With nothing under the cursor, exo-shields and built-on
                                        // types have no host and fail. When both apply, the
                                        // built-on reason is set last and is the one shown.
                                        if ( unitType.Immutable.ExoShieldShipType != ShipType.None )
                                        {
                                            LastShipPlacementModeRed = true;
                                            LastShipPlacementModeRedReason = Language.Place_ExoNoColl;
                                        }
                                        if ( unitType.Immutable.MustBeBuiltOnAndConsumes != ForegroundObjectType.None )
                                        {
                                            LastShipPlacementModeRed = true;
                                            // The required host's name is looked up with the type
                                            // name plus "_Full" as the key.
                                            LastShipPlacementModeRedReason = Language.Place_BuiltOnNoColl + Language.CurrentShips.GetValue( unitType.Immutable.MustBeBuiltOnAndConsumes + "_Full" );
                                        }
                                    }
                                }

                                if ( !LastShipPlacementModeRed )
                                {
                                    // Nothing may be placed near a wormhole, using a buffer
                                    // argument of 120.
                                    LastShipPlacementModeRed = Configuration.DoesObjectCollidesWithList( finalPoint, unitType.Immutable.LoneUnitRadius, LocalCurrentPlanetNonSim.FgWormholes, 120, false );
                                    if ( LastShipPlacementModeRed )
                                        LastShipPlacementModeRedReason = Language.Place_Worm;
                                }

                                if ( !LastShipPlacementModeRed && unitType.Immutable.Type != ForegroundObjectType.HarvesterExoShield )
                                {
                                    if ( !LastShipPlacementModeRed )
                                    {
                                        if ( unitType.Immutable.Type != ForegroundObjectType.MetalHarvester && unitType.Immutable.Type != ForegroundObjectType.MetalHarvesterII && unitType.Immutable.Type != ForegroundObjectType.MetalHarvesterIII )
                                        {
                                            // Non-harvester types, other than the harvester
                                            // exo-shield, must keep clear of energy capsules with
                                            // a buffer argument of 60.
                                            LastShipPlacementModeRed = Configuration.DoesObjectCollidesWithList( finalPoint, unitType.Immutable.LoneUnitRadius, LocalCurrentPlanetNonSim.FgEnergyCapsules, 60, false );
                                            if ( LastShipPlacementModeRed )
                                                LastShipPlacementModeRedReason = Language.Place_ResourceClose;
                                        }
                                    }
                                }
                            }
                        }

                        this.ApplyNoZoomTransform();

                        // Starts at -1 meaning none; the loop below keeps the smallest constructor
                        // range among the template's types, and the build radius is drawn only
                        // once a positive value is held.
                        int ShipPlCircles_biggestRange = -1;

                        //second loop for actually render
                        foreach ( RefPair<ZenmevelPoint, ForegroundObjectType> placement in ShipPlacementConstructionTemplate.UnitPlacements )
                        {
                            ForegroundUnitType unitType = players[ relatedPlayer ].UnitTypes[ (int)placement.RightItem ];
                            ForegroundObject unitData = DatabaseContent.FgPrototypes[ (int)placement.RightItem ];
                            ZenmevelPoint finalPoint = ZenmevelPoint.Create( this.LastShipPlacementModePoint.X + placement.LeftItem.X, this.LastShipPlacementModePoint.Y + placement.LeftItem.Y );

                            // Counter-shot and engineering ranges of the previewed types; the
                            // second argument is true only for a single-placement template.
                            if ( unitData.UnitData.Immutable.CounterShooterRadius > 0 || unitData.UnitData.Immutable.EngineeringRange > 0 )
                            {
                                this.ApplyZoomTransform();
                                unitData.LocationCenter = finalPoint;
                                unitData.RenderCounterShotRange( this.renderer, ( Instance.ShipPlacementConstructionTemplate.UnitPlacements.Count <= 1 ) );
                            }

                            // Tracked only for types tied to the constructor's distance, and only
                            // when there is no building object or it does not ignore those limits.
                            if ( unitType.Immutable.MustBeBuiltWithinCertainDistanceOfConstructor && (this.buildingObject == null || !this.buildingObject.UnitData.Immutable.IgnoreMustBeBuiltWithinLimitsIfThisIsConstructor ) )
                            {
                                if ( ShipPlCircles_biggestRange == -1 || ShipPlCircles_biggestRange > unitType.Immutable.MustBeBuiltWithinThisDistanceOfDesignatedTypes )
                                    ShipPlCircles_biggestRange = unitType.Immutable.MustBeBuiltWithinThisDistanceOfDesignatedTypes;
                            }
                        }

                        this.ApplyNoZoomTransform();

                        foreach ( RefPair<ZenmevelPoint, ForegroundObjectType> placement in ShipPlacementConstructionTemplate.UnitPlacements )
                        {
                            ForegroundUnitType unitType = players[ relatedPlayer ].UnitTypes[ (int)placement.RightItem ];
                            ForegroundObject unitData = DatabaseContent.FgPrototypes[ (int)placement.RightItem ];
                            ZenmevelPoint finalPoint = ZenmevelPoint.Create( this.LastShipPlacementModePoint.X + placement.LeftItem.X, this.LastShipPlacementModePoint.Y + placement.LeftItem.Y );

                            // Attack ranges are previewed only for armed types with an AttackRange
                            // above -1000 that are not exo-shields.
                            if ( unitData.UnitData.AttackPower > 0 && unitData.UnitData.Immutable.AttackRange > -1000 && unitData.UnitData.Immutable.ExoShieldShipType == ShipType.None )
                            {
                                unitData.LocationCenter = finalPoint;
                                unitData.RenderAttackRange( this.renderer, ( Instance.ShipPlacementConstructionTemplate.UnitPlacements.Count <= 1 ) );
                            }
                        }

                        // The builder's build radius is drawn using the smallest constructor range
                        // collected above.
                        if ( buildingObject != null && ShipPlCircles_biggestRange > 0 )
                            buildingObject.RenderBuildRange( this.renderer, true, ShipPlCircles_biggestRange );

                        // Icons for every placement share the single red flag, so a failure on any
                        // placement tints the whole template red.
                        foreach ( RefPair<ZenmevelPoint, ForegroundObjectType> placement in ShipPlacementConstructionTemplate.UnitPlacements )
                        {
                            this.ApplyNoZoomTransform();
                            ForegroundUnitType unitType = players[ relatedPlayer ].UnitTypes[ (int)placement.RightItem ];
                            ForegroundObject unitData = DatabaseContent.FgPrototypes[ (int)placement.RightItem ];
                            ZenmevelPoint finalPoint = ZenmevelPoint.Create( this.LastShipPlacementModePoint.X + placement.LeftItem.X, this.LastShipPlacementModePoint.Y + placement.LeftItem.Y );
                            unitData.LocationCenter = finalPoint;

                            // Far zoom draws the far-zoom icon and optional border at the
                            // projected screen point; otherwise the radius circle and full image
                            // are drawn in game units.
                            if ( this.renderer.IsFarZoom && unitData.UnitData.Immutable.Animator.FarZoomImage != null )
                            {
                                ZenmevelPoint translated = this.PointToCursor( finalPoint );
                                this.renderer.DrawImage( unitData.UnitData.Immutable.Animator.FarZoomImage, translated.X, translated.Y, this.LastShipPlacementModeRed ? ColorMath.PlacementIconRed : ColorMath.PlacementIconGreen, ShaderType.Normal, 0, DrawFrom.CenterScreen, DrawLayer.ShipPlacementBySeries );
                                if ( unitData.UnitData.Immutable.Animator.FarZoomBorderImage != null )
                                    this.renderer.DrawImage( unitData.UnitData.Immutable.Animator.FarZoomBorderImage, translated.X, translated.Y, this.LastShipPlacementModeRed ? ColorMath.PlacementBorderRed : ColorMath.PlacementBorderGreen, ShaderType.Normal, 0, DrawFrom.CenterScreen, DrawLayer.ShipPlacementBySeries );
                                if ( unitData.UnitData.Immutable.NicheImage != null )
                                {
                                    // A niche image without a loaded texture is queued for loading
                                    // and skipped this frame, so it appears on a later frame once
                                    // loaded.
                                    if ( unitData.UnitData.Immutable.NicheImage.Texture == null )
                                        unitData.UnitData.Immutable.NicheImage.QueueForLoading();
                                    else
                                    {
                                        ZenmevelPoint offsetPoint = translated;

                                        // The niche image sits 8 below the icon centre, 16 more
                                        // for 64-wide sprites, then is raised by the type's own
                                        // offset. Example: width 64 and offset 10 gives a net drop
                                        // of 14.
                                        offsetPoint.Y += 8;
                                        if ( unitData.UnitData.Immutable.Animator.FarZoomImage.SpriteWidth == 64 )
                                            offsetPoint.Y += 16;
                                        offsetPoint.Y -= unitData.UnitData.Immutable.NicheImageYOffsetOnFullsize;

                                        this.renderer.DrawImage( unitData.UnitData.Immutable.NicheImage, offsetPoint.X, offsetPoint.Y, ShaderType.Normal, 0, DrawFrom.CenterScreen, DrawLayer.ShipPlacementBySeries );
                                    }
                                }
                            }
                            else
                            {
                                // Near-zoom previews use semi-transparent red or green at alpha
                                // 220.
                                this.ApplyZoomTransform();
                                unitData.UnitData.Immutable.LoneUnitRadiusCircle.Render( this.renderer, unitData.LocationCenter, ColorMath.White, true, DrawFrom.CenterGameUnits, DrawLayer.ShipPlacementBySeries );
                                this.renderer.DrawImage( unitData.UnitData.Immutable.Animator.Image, unitData.LocationCenter.X, unitData.LocationCenter.Y, this.LastShipPlacementModeRed ? ColorMath.FromARGB( 220, 255, 60, 60 ) : ColorMath.FromARGB( 220, 60, 255, 60 ), ShaderType.Normal, 0, DrawFrom.CenterGameUnits, DrawLayer.ShipPlacementBySeries );
                            }
                        }

                        this.ApplyNoZoomTransform();
                    }
                    #endregion

                    #region HUD things not above UI
                    // Deferred wormhole overlays when doAIAbove is true, issued after units and
                    // placement previews.
                    if ( this.IsHUDEnabled )
                    {
                        if ( doAIAbove )
                        {
                            this.ApplyNoZoomTransform();

                            //OK, handle the special wormholes last...
                            for ( int i = 0; i < this.LocalCurrentPlanetNonSim.FgWormholes.Count; i++ )
                            {
                                // Only wormholes that passed culling earlier this frame get their
                                // text overlay.
                                OtherObject wormhole = this.LocalCurrentPlanetNonSim.FgWormholes[ i ];
                                if ( !wormhole.DidRender )
                                    continue;
                                wormhole.RenderTextOverlay( this.renderer );
                            }

                            for ( int i = 0; i < this.LocalCurrentPlanetNonSim.FgAIWormholes.Count; i++ )
                            {
                                ForegroundObject wormhole = this.LocalCurrentPlanetNonSim.FgAIWormholes[ i ];
                                if ( !wormhole.DidRender )
                                    continue;
                                wormhole.RenderHealth( this.renderer, false );
                            }
                        }
                    }
                    #endregion
                }
                #endregion

                #region Galaxy View
                // Galaxy view draws planets, link paths and planet names in screen space.
                if ( this.ShowGalaxyView )
                {
                    // Selection in galaxy view is collected only from the current planet's player
                    // units, for the UI section below.
                    if (LocalCurrentPlanetNonSim != null)
                    {
                        //needed for reordering
                        List<ForegroundObject> allPlayerObjs = LocalCurrentPlanetNonSim.FgPlayerUnits;
                        for ( int i = 0; i < allPlayerObjs.Count; i++ )
                        {
                            ForegroundObject obj = allPlayerObjs[ i ];
                            if ( obj.IsSelectedNonSim )
                                this.selectedObjs.Add( obj );
                        }
                    }

                    this.ApplyNoZoomTransform();

                    // Obstacle planets are drawn first and ordinary planets near the end, with
                    // circles and paths in between.
                    foreach ( Planet planet in planets )
                    {
                        if ( planet.IsObstacle )
                            planet.RenderGalaxyView( this.renderer, false );
                    }
                    foreach ( Planet planet in planets )
                    {
                        planet.RenderGalaxyViewCircle( this.renderer, false );
                    }

                    // The hover path is drawn only as a whole: one pair that is not linked, or
                    // whose link humans cannot see, suppresses every segment.
                    if ( this.HoverPlanetPathNonSim.Count > 0 && !this.ActiveKeyBinds[ (int)KeyBind.DisplayPropertiesOfUnhighlitedUnits ] && this.inputMode != InputMode.FindShips )
                    {
                        Planet lastPlanet = null;
                        bool fullPathLink = true;
                        foreach ( Planet planet in this.HoverPlanetPathNonSim )
                        {
                            if ( lastPlanet != null )
                            {
                                if ( !lastPlanet.LinkedPlanets.Contains( planet ) || !lastPlanet.HumansCanSeeLinkTo( planet ) )
                                {
                                    fullPathLink = false;
                                    break;
                                }
                            }
                            lastPlanet = planet;
                        }
                        if ( fullPathLink )
                        {
                            lastPlanet = null;
                            foreach ( Planet planet in this.HoverPlanetPathNonSim )
                            {
                                if ( lastPlanet != null )
                                    this.renderer.DrawLineAngled( lastPlanet.DisplayOnly_EffectiveGalaxyLocationCenter.X, lastPlanet.DisplayOnly_EffectiveGalaxyLocationCenter.Y, planet.DisplayOnly_EffectiveGalaxyLocationCenter.X, planet.DisplayOnly_EffectiveGalaxyLocationCenter.Y, 2, ColorMath.HoverPlanetPath, ShaderType.AdditiveDouble, null, DrawIn.ScreenUnits, DrawLayer.GalaxyViewHighlightedPathsBySeries );
                                lastPlanet = planet;
                            }
                        }
                    }
                    else
                    {
                        // Otherwise the hovered planet's visible links are drawn when it is the
                        // current planet, the unit-properties key is held, or find-ships mode is
                        // active.
                        if ( this.HoverPlanet != null && ( this.HoverPlanet == this.LocalCurrentPlanetNonSim || this.ActiveKeyBinds[ (int)KeyBind.DisplayPropertiesOfUnhighlitedUnits ] || this.inputMode == InputMode.FindShips ) )
                        {
                            foreach ( Planet adjacent in this.HoverPlanet.LinkedPlanets )
                            {
                                if ( this.HoverPlanet.HumansCanSeeLinkTo( adjacent ) )
                                    this.renderer.DrawLineAngled( this.HoverPlanet.DisplayOnly_EffectiveGalaxyLocationCenter.X, this.HoverPlanet.DisplayOnly_EffectiveGalaxyLocationCenter.Y, adjacent.DisplayOnly_EffectiveGalaxyLocationCenter.X, adjacent.DisplayOnly_EffectiveGalaxyLocationCenter.Y, 2, ColorMath.HoverPlanetAdjacent, ShaderType.AdditiveDouble, null, DrawIn.ScreenUnits, DrawLayer.GalaxyViewHighlightedPathsBySeries );
                            }
                        }
                    }
                    // With the unit-properties key held and units selected, the wormhole routes
                    // from the selected units' queued commands are drawn.
                    if ( this.ActiveKeyBinds[ (int)KeyBind.DisplayPropertiesOfUnhighlitedUnits ] && this.selectedObjs.Count > 0 )
                    {
                        if ( this.lastPlanetPaths == null )
                            this.lastPlanetPaths = new Dictionary<Planet, List<Planet>>();
                        // The route map is rebuilt once per game second while running and every
                        // frame otherwise; LastPlanetPathsGameSecond is also zeroed when the
                        // selection changes, which forces a rebuild.
                        if ( this.LastPlanetPathsGameSecond < this.GameSecond || this.RunStatus != RunStatus.Running )
                        {
                            // Requests another frame, since the routes were just recomputed.
                            IsThereAnyReasonToDrawAFrameRightNow = true;
                            this.LastPlanetPathsGameSecond = this.GameSecond;
                            this.lastPlanetPaths.Clear();

                            //we want to go through each unit and find the longest possible path using it's move orders - the paths that fail should be taken care of
                            Planet lastPlanet = null;
                            ForegroundObject obj = null;
                            for ( int i = 0; i < this.selectedObjs.Count; i++ )
                            {
                                obj = this.selectedObjs[ i ];
                                // Units with no commands, or with no current planet, add nothing.
                                if ( obj.CurrentCommands == null || obj.CurrentCommands.Count == 0 )
                                    continue;

                                lastPlanet = obj.CurrentPlanet;
                                if ( lastPlanet == null )
                                    continue;

                                // Each wormhole command with a target adds an edge from the
                                // previous planet to the target. Example: a unit on A ordered to B
                                // then C adds A to B and B to C.
                                foreach ( UnitCommand command in obj.CurrentCommands )
                                {
                                    if ( command.Type != UnitCommandType.Wormhole || command.TargetPlanet == null )
                                        continue;

                                    // Edges are merged per source planet without duplicates, so
                                    // several units on the same route draw one line.
                                    if ( !this.lastPlanetPaths.ContainsKey(lastPlanet) )
                                        lastPlanetPaths[lastPlanet] = new List<Planet>();
                                    List<Planet> addHere = this.lastPlanetPaths[lastPlanet];
                                    if ( !addHere.Contains( command.TargetPlanet ) )
                                        addHere.Add( command.TargetPlanet );

                                    lastPlanet = command.TargetPlanet;
                                }
                            }
                        }

                        if ( this.lastPlanetPaths.Count > 0 )
                        {
                            foreach ( KeyValuePair<Planet, List<Planet>> planetPath in lastPlanetPaths )
                            {
                                if ( planetPath.Key != null )
                                {
                                    // A source's lines are drawn only if humans can see every one
                                    // of its links; null targets are skipped in both the check and
                                    // the drawing.
                                    bool fullPathLink = true;
                                    foreach ( Planet target in planetPath.Value )
                                    {
                                        if ( target == null )
                                            continue;
                                        if ( !planetPath.Key.HumansCanSeeLinkTo( target ) )
                                        {
                                            fullPathLink = false;
                                            break;
                                        }
                                    }

                                    if ( fullPathLink )
                                    {
                                        foreach ( Planet target in planetPath.Value )
                                        {
                                            if ( target == null )
                                                continue;
                                            this.renderer.DrawLineAngled( planetPath.Key.DisplayOnly_EffectiveGalaxyLocationCenter.X, planetPath.Key.DisplayOnly_EffectiveGalaxyLocationCenter.Y, target.DisplayOnly_EffectiveGalaxyLocationCenter.X, target.DisplayOnly_EffectiveGalaxyLocationCenter.Y, 2, ColorMath.HoverPlanetSelectedPath, ShaderType.AdditiveDouble, null, DrawIn.ScreenUnits, DrawLayer.GalaxyViewHighlightedPathsBySeries );
                                        }
                                    }
                                }
                            }
                        }
                    }
                    foreach ( Planet planet in planets )
                    {
                        if ( !planet.IsObstacle )
                            planet.RenderGalaxyView( this.renderer, false );
                    }

                    // Switched off before planet names and the later UI so they are drawn without
                    // the pause tint.
                    this.renderer.UseDiffuseOffset = false;

                    Planet hoverPlanetThisGalaxyViewFrame = null;
                    //planet names go above the diffusion
                    bool alwaysShowNeutrals = this.ActiveKeyBinds[ (int)KeyBind.DisplayPlanetNames ];
                    // The setting inverts the key, the same XOR pattern used for doAIAbove.
                    if ( this.GameSettings.AlwaysShowPlanetNames )
                        alwaysShowNeutrals = !alwaysShowNeutrals;
                    // Names are drawn when a popup listbox exists and is empty, or when names are
                    // forced on; HoverPlanet is updated only inside this branch.
                    if ( ( this.PopupListbox != null && this.PopupListbox.Items.Count == 0 ) || alwaysShowNeutrals )
                    {
                        this.ApplyNoZoomTransform();
                        foreach ( Planet planet in planets )
                        {
                            // Obstacles and planets unknown to humans never get a name.
                            if ( (planet.ShowGalaxyTextAbove || alwaysShowNeutrals) && !planet.IsObstacle && planet.KnownToHumans() )
                            {
                                string text = planet.Name;
                                // The last planet flagged to show text above becomes this frame's
                                // hover planet.
                                if ( planet.ShowGalaxyTextAbove )
                                {
                                    hoverPlanetThisGalaxyViewFrame = planet;
                                    if ( HoverPlanetPathNonSim.Count > 0)
                                    {
                                        bool fullPathLink = true;
                                        Planet lastPlanet = null;
                                        foreach ( Planet pathPlanet in HoverPlanetPathNonSim )
                                        {
                                            if ( lastPlanet != null && !lastPlanet.HumansCanSeeLinkTo( pathPlanet ) )
                                            {
                                                fullPathLink = false;
                                                break;
                                            }
                                            lastPlanet = pathPlanet;
                                        }
                                        // The hop count is shown only for a fully visible path of
                                        // more than one planet. Example: a path of 4 planets gives
                                        // "(3 " followed by the hops word and ")".
                                        if ( fullPathLink && HoverPlanetPathNonSim.Count > 1 )
                                            text += " (" + ( HoverPlanetPathNonSim.Count - 1 ) + " " + Language.Hops + ")";
                                    }
                                }
                                // Colour stays white unless the local UI player has a known
                                // controller for the planet. Same team gives light green; an enemy
                                // node tower with no warp jammers gives light red; any other
                                // controlled planet gives light salmon.
                                Color color = ColorMath.White;
                                if ( planet.LastKnownControllingPlayers[ Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) ] >= 0 )
                                {
                                    if ( Player.AreSameTeam(planet.ControllingPlayer, Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) ) )
                                        color = ColorMath.LightGreen;
                                    else
                                    {
                                        bool hasEnemyNodeTower = false;
                                        if ( planet.FgWarpJammers.Count == 0 )
                                        {
                                            ForegroundObject nodeTower = null;
                                            for ( int i = 0; i < planet.FgWarpGatesWave.Count; i++ )
                                            {
                                                nodeTower = planet.FgWarpGatesWave[i];
                                                if ( !Player.AreSameTeam( nodeTower.UnitData.PlayerNumber, Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) ) )
                                                {
                                                    hasEnemyNodeTower = true;
                                                    break;
                                                }
                                            }
                                        }

                                        if ( hasEnemyNodeTower )
                                            color = ColorMath.LightRed;
                                        else if ( planet.ControllingPlayer >= 0 )
                                            color = ColorMath.LightSalmon;
                                    }
                                }
                                // Text is shifted left by about half its width, then clamped so it
                                // does not run past the right edge and its left side stays at
                                // least 40 from the left.
                                int write = this.renderer.MeasureGUIText( text, FontType.SmallInfo ).Width;
                                int writeDisplace = ( write - MAX_ONSCREEN_ALERTS ) / 2;
                                if ( planet.DisplayOnly_EffectiveGalaxyLocationCenter.X + write > ViewportBaseWidth )
                                    writeDisplace = write - ( ViewportBaseWidth - planet.DisplayOnly_EffectiveGalaxyLocationCenter.X );
                                // Example: a planet at X 30 sets writeDisplace to -10, placing the
                                // text at X 40.
                                if ( planet.DisplayOnly_EffectiveGalaxyLocationCenter.X - writeDisplace < 40 )
                                    writeDisplace = planet.DisplayOnly_EffectiveGalaxyLocationCenter.X - 40;
                                this.renderer.DrawDelayedGUITextAutosized( text, planet.DisplayOnly_EffectiveGalaxyLocationCenter.X - writeDisplace, planet.DisplayOnly_EffectiveGalaxyLocationCenter.Y - 30, 10000, AnchorLocation.Down, color, FontType.SmallInfo, DrawIn.ScreenUnits, 6 );
                            }
                        }
                        // Cleared to null when no planet was flagged this frame.
                        this.HoverPlanet = hoverPlanetThisGalaxyViewFrame;
                    }

                    #region Misc galaxy info
                    if ( this.ShowGalaxyView )
                        this.ApplyNoZoomTransform();

                    this.renderer.UseDiffuseOffset = false;
                    #endregion
                }
                #endregion

                #region UI Post-UI

                #region Setup
                // The building object is the first selected unit in the default action status or
                // one that can be a minor faction. It is recomputed here, after the placement
                // checks above have used the previous value.
                buildingObject = null;
                foreach ( ForegroundObject obj in this.selectedObjs )
                {
                    if ( obj.ActionStatus == ActionStatus.Default || obj.UnitData.Immutable.MinorFactionStance != MinorFactionStance.NeverAMinorFaction )
                    {
                        buildingObject = obj;
                        break;
                    }
                }

                // Build buttons follow the building object's owner unless it can be a minor
                // faction; otherwise they follow the local UI player.
                if ( this.buildingObject != null && this.buildingObject.UnitData.Immutable.MinorFactionStance == MinorFactionStance.NeverAMinorFaction )
                    relatedPlayer = buildingObject.UnitData.PlayerNumber; //for build buttons, display the profile of the thing building, helps for other layouts where the views differ
                else
                    relatedPlayer = Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor );

                // Icon flags are indexed by each type's group identifier field: own units go to
                // one array and every other player's to the other.
                for ( int i = 0; i < this.selectedObjIconsMy.Length; i++ )
                    this.selectedObjIconsMy[ i ] = false;
                for ( int i = 0; i < this.selectedObjIconsAllies.Length; i++ )
                    this.selectedObjIconsAllies[ i ] = false;
                for( int i = 0; i < this.selectedObjs.Count; i++)
                {
                    ForegroundObject obj = selectedObjs[ i ];
                    if ( obj.UnitData.PlayerNumber == Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
                        this.selectedObjIconsMy[ obj.UnitData.Immutable.GroupIdentifierField ] = true;
                    else
                        this.selectedObjIconsAllies[ obj.UnitData.Immutable.GroupIdentifierField ] = true;
                }
                for ( int i = 0; i < this.selectedObjControlGroups.Length; i++ )
                    this.selectedObjControlGroups[ i ] = false;
                for( int i = 0; i < this.selectedObjs.Count; i++)
                {
                    ForegroundObject obj = selectedObjs[ i ];
                    // Marks control groups 0 to 9 that contain any selected unit; units without
                    // control-group data are skipped.
                    for ( int j = 0; j < 10; j++ )
                    {
                        if ( obj.ControlGroup != null && obj.ControlGroup[ j ] )
                        {
                            this.selectedObjControlGroups[ j ] = true;
                        }
                    }
                }

                this.renderer.UseDiffuseOffset = false;
                #endregion

                this.ApplyNoZoomTransform();

                // Messages, buttons and the planetary summary are skipped before the game is
                // initialised.
                if ( this.RunStatus != RunStatus.NotInited )
                {
                    #region Messages and FPS
                    // Messages start at 60, or 10 below the messages window when it is visible.
                    int messageY = 60;
                    if ( MessagesWindow.Instance.ShouldBeDrawnNextGUIFrame )
                        messageY = Mathf.RoundToInt( MessagesWindow.Instance.Bounds.yMax ) + 10;

                    // Clears the waiting flag whenever the game is not held on a turn for 3
                    // seconds or more, so the next wait can trigger its chat message again.
                    if ( !( WaitingOnNextTurn && DateTime.Now.Subtract( LastTurnEnd ).TotalSeconds >= 3 ) )
                        InGameStatsWindow.Instance.WaitingForPlayersMessageIsShowing = false;

                    if ( this.IsHUDEnabled && !IsExportingUnitRelativeChart )
                    {
                        // Each message pushes the next one down by its own measured height.
                        int messageYOffset = 0;

                        // Trial expiry, game over and disconnection are mutually exclusive; trial
                        // expiry only counts when no tutorial is running.
                        if ( this.IsTrialModeEffective && this.GameSecond >= this.Options.Campaign.MaxTrialTime && this.CurrentTutorial == null )
                        {
                            // The colour depends on whether energyImage is the first entry of
                            // energyImages, so it changes when that image changes.
                            this.renderer.DrawDelayedGUITextAutosized( Language.TrialExpired, ViewportBaseWidth / 2, messageY + this.LastMessageYOffset + messageYOffset, 10000, AnchorLocation.Down, energyImage == energyImages[ 0 ] ? ColorMath.Red : ColorMath.White, FontType.Normal, DrawIn.ScreenUnits, 6 );
                            messageYOffset += this.renderer.MeasureGUIText( Language.TrialExpired, FontType.Normal ).Height;
                        }
                        else if ( this.IsGameOver )
                        {
                            // Win and loss text use a fixed base of 70 and the giant font instead
                            // of messageY.
                            if ( Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).HasWon )
                            {
                                this.renderer.DrawDelayedGUITextAutosized( Language.Win, ViewportBaseWidth / 2, 70 + this.LastMessageYOffset + messageYOffset, 10000, AnchorLocation.Down, energyImage == energyImages[ 0 ] ? ColorMath.Green : ColorMath.LightGreen, FontType.WinLossGiant, DrawIn.ScreenUnits, -1 );
                                messageYOffset += this.renderer.MeasureGUIText( Language.Win, FontType.WinLossGiant ).Height;
                            }
                            else
                            {
                                this.renderer.DrawDelayedGUITextAutosized( Language.Lost, ViewportBaseWidth / 2, 70 + this.LastMessageYOffset + messageYOffset, 10000, AnchorLocation.Down, energyImage == energyImages[ 0 ] ? ColorMath.Red : ColorMath.LightRed, FontType.WinLossGiant, DrawIn.ScreenUnits, -1 );
                                messageYOffset += this.renderer.MeasureGUIText( Language.Lost, FontType.WinLossGiant ).Height;
                            }
                        }
                        else if ( this.DisconnectedFromServer )
                        {
                            this.renderer.DrawDelayedGUITextAutosized( Language.ConnectionLost, ViewportBaseWidth / 2, messageY + this.LastMessageYOffset + messageYOffset, 10000, AnchorLocation.Down, energyImage == energyImages[ 0 ] ? ColorMath.Red : ColorMath.White, FontType.Normal, DrawIn.ScreenUnits, 6 );
                            messageYOffset += this.renderer.MeasureGUIText( Language.ConnectionLost, FontType.Normal ).Height;
                        }

                        // Pausing, paused and the waiting-for-players text are mutually exclusive.
                        if ( this.IsPausing )
                        {
                            this.renderer.DrawDelayedGUITextAutosized( Language.Pausing, ViewportBaseWidth / 2, messageY + this.LastMessageYOffset + messageYOffset, 10000, AnchorLocation.Down, energyImage == energyImages[ 0 ] ? ColorMath.Red : ColorMath.White, FontType.Normal, DrawIn.ScreenUnits, 6 );
                            messageYOffset += this.renderer.MeasureGUIText( Language.Pausing, FontType.Normal ).Height;
                        }
                        else if ( this.RunStatus == RunStatus.Paused )
                        {
                            this.renderer.DrawDelayedGUITextAutosized( Language.Paused, ViewportBaseWidth / 2, messageY + this.LastMessageYOffset + messageYOffset, 10000, AnchorLocation.Down, energyImage == energyImages[ 0 ] ? ColorMath.Red : ColorMath.White, FontType.Normal, DrawIn.ScreenUnits, 6 );
                            messageYOffset += this.renderer.MeasureGUIText( Language.Paused, FontType.Normal ).Height;
                        }
                        else
                        {
                            // The waiting text appears once a turn has been held for 3 seconds or
                            // more.
                            if ( WaitingOnNextTurn && DateTime.Now.Subtract(LastTurnEnd).TotalSeconds >= 3 )
                            {
                                // The flag stays set while the turn is held, so this block, chat
                                // sends included, runs once per wait.
                                if ( !InGameStatsWindow.Instance.WaitingForPlayersMessageIsShowing )
                                {
                                    // Only the host builds the chat lists; other clients only show
                                    // the text.
                                    InGameStatsWindow.Instance.WaitingForPlayersMessageIsShowing = true;
                                    if ( Instance.IsGameHostNonSim )
                                    {
                                        // Comma-separated names of desynced players and of players
                                        // being waited on.
                                        string desynchPlayers = "";
                                        string waitingPlayers = "";
                                        for ( int i = 0; i < players.Length; i++ )
                                        {
                                            Player profile = players[ i ];
                                            if ( profile.HasDesync )
                                            {
                                                if ( desynchPlayers.Length > 0 )
                                                    desynchPlayers += ", ";
                                                desynchPlayers += profile.Name;
                                            }
                                            if ( profile.IsBeingWaitedOn )
                                            {
                                                if ( waitingPlayers.Length > 0 )
                                                    waitingPlayers += ", ";
                                                waitingPlayers += profile.Name;
                                            }
                                        }

                                        // A desync message takes precedence over the waiting
                                        // message, and nothing is sent when both lists are empty.
                                        if ( desynchPlayers.Length > 0 )
                                            Instance.SendIngameChat( Language.Current.GetValue( "DesyncChat" ) + desynchPlayers, true );
                                        else if ( waitingPlayers.Length > 0 )
                                            Instance.SendIngameChat( Language.Current.GetValue( "WaitingChat" ) + waitingPlayers, true );
                                    }
                                }

                                // The wording depends on whether a desync has happened at any
                                // point in this game.
                                string text = this.HasHadDesync ? Language.WaitingDesync : Language.WaitingNoDesync;
                                this.renderer.DrawDelayedGUITextAutosized( text, ViewportBaseWidth / 2, messageY + this.LastMessageYOffset + messageYOffset, 10000, AnchorLocation.Down, energyImage == energyImages[ 0 ] ? ColorMath.Red : ColorMath.White, FontType.Normal, DrawIn.ScreenUnits, 6 );
                                messageYOffset += this.renderer.MeasureGUIText( text, FontType.Normal ).Height;
                            }
                        }

                        if ( this.CurrentTutorial != null && this.CurrentTutorial.IsComplete )
                        {
                            this.renderer.DrawDelayedGUITextAutosized( Language.TutorialEnd, ViewportBaseWidth / 2, messageY + this.LastMessageYOffset + messageYOffset, 10000, AnchorLocation.Down, energyImage == energyImages[ 0 ] ? ColorMath.Cyan : ColorMath.White, FontType.Normal, DrawIn.ScreenUnits, 6 );
                            messageYOffset += this.renderer.MeasureGUIText( Language.TutorialEnd, FontType.Normal ).Height;
                        }

                        // The minimap notice is anchored 120 above the bottom of the actual
                        // window, not in the stacked list.
                        if ( MapButtonContextMenuItemSet.Instance.ForcingMinimapOpen )
                        {
                            this.renderer.DrawDelayedGUITextAutosized( Language.ShowingMinimap, ViewportBaseWidth / 2, Instance.ActualHeight - 120, 10000, AnchorLocation.Down, energyImage == energyImages[ 0 ] ? ColorMath.Red : ColorMath.White, FontType.Normal, DrawIn.ScreenUnits, 6 );
                        }
                    }

                    if ( !ShowGalaxyView )
                    {
                        // The small buttons are created once, on the first planet-view frame where
                        // the list is empty.
                        if ( this.SmallButtons.Count == 0 )
                        {
                            new GameSmallButton( 0, 0, GameSmallButtonType.Zoom0, this.renderer, GameSmallButtonSize.Half );
                            new GameSmallButton( 0, 0, GameSmallButtonType.Zoom1, this.renderer, GameSmallButtonSize.Half );
                            new GameSmallButton( 0, 0, GameSmallButtonType.Zoom2, this.renderer, GameSmallButtonSize.Half );
                            new GameSmallButton( 0, 0, GameSmallButtonType.Zoom3, this.renderer, GameSmallButtonSize.Half );
                            this.SmallButtons.Add( new GameSmallButton( 0, 0, GameSmallButtonType.DisplayMinimap, this.renderer, GameSmallButtonSize.Half ) );
                            this.SmallButtons.Add( new GameSmallButton( 0, 0, GameSmallButtonType.Map, this.renderer, GameSmallButtonSize.Normal ) );
                            this.SmallButtons.Add( new GameSmallButton( 0, 0, GameSmallButtonType.Flare, this.renderer, GameSmallButtonSize.Half ) );
                            
                            this.SmallButtons.Add( new GameSmallButton( 0, 0, GameSmallButtonType.MinimapPlus, renderer, GameSmallButtonSize.Normal ) );
                            this.SmallButtons.Add( new GameSmallButton( 0, 0, GameSmallButtonType.MinimapMinus, renderer, GameSmallButtonSize.Normal ) );
                        }
                    }

                    if ( !this.ShowGalaxyView && this.IsHUDEnabled )
                    {
                        if ( planetarySummary != null )
                        {
                            // The extra-network-cycles text is placed relative to the planetary
                            // summary window's bounds.
                            if ( this.AddedNetworkCycles > 0 )
                                this.renderer.DrawDelayedGUIText( "Network +" + this.AddedNetworkCycles, (int)PlanetarySummaryWindow.Instance.Bounds.x - 80, (int)PlanetarySummaryWindow.Instance.Bounds.y + 42, ColorMath.White, FontType.SmallInfo, DrawIn.ScreenUnits );
                        }
                    }

                    //UI foreground things drawn and their value updated

                    if ( this.IsHUDEnabled )
                        this.PopupListbox.Render( this.renderer );

                    // A selection change forces a route rebuild and disables the selection-driven
                    // buttons; in planet view the block below enables them again in the same
                    // frame.
                    if ( this.SelectedChangedNonSim )
                    {
                        this.LastPlanetPathsGameSecond = 0;
                        //some buttons need updating
                        this.BuyTechButton.IsEnabled = false;
                        this.GiveButton.IsEnabled = false;
                        this.ProductionPlayPauseButton.IsEnabled = false;
                        this.UnloadButton.IsEnabled = false;

                        // Cleared here so the reset happens once per change.
                        this.SelectedChangedNonSim = false;
                        IsThereAnyReasonToDrawAFrameRightNow = true;
                    }
                    // After a pause change, an open popup spawned by a button or delegate is
                    // closed and rebuilt by calling its spawner again, the delegate taken first.
                    if ( this.ShipPauseChangedNonSim )
                    {
                        if ( Instance.PopupListbox.IsVisible && ( Instance.PopupListbox.ButtonThatSpawnedThisListbox != null || Instance.PopupListbox.DelegateThatSpawnedThisListbox != null ) )
                        {
                            //close it!
                            Instance.PopupListbox.IsVisible = false;
                            Instance.PopupListbox.Title = "";
                            Instance.PopupListbox.ClearItems();
                            if ( Instance.PopupListbox.DelegateThatSpawnedThisListbox != null )
                                Instance.PopupListbox.DelegateThatSpawnedThisListbox();
                            else
                                Instance.PopupListbox.ButtonThatSpawnedThisListbox.DoTypeClicked( true, true );
                        }
                        this.ShipPauseChangedNonSim = false;
                    }

                    // Command-button capabilities are recomputed every planet-view frame from the
                    // current selection.
                    if ( !this.ShowGalaxyView )
                    {
                        //this is in the UI part because gamebuttons get updated in the main thread
                        //whereas this displays text
                        bool canBuy = false;
                        // With nothing selected, every capability stays false and only the give
                        // test below depends on the count.
                        bool canTech = false;
                        bool canUnload = false;
                        bool canPlayPause = false;
                        if ( selectedObjs.Count > 0 )
                        {
                            ForegroundObjectType firstType = selectedObjs[ 0 ].UnitData.Immutable.Type;
                            // Buying starts from the first unit: it needs buy categories and must
                            // either be finished or have a build queue.
                            if ( selectedObjs[ 0 ].UnitData.Immutable.BuyCategories.Length != 0 && ( !selectedObjs[ 0 ].IsSelfBuilding || selectedObjs[ 0 ].UnitData.Immutable.HasBuildQueue ) )
                                canBuy = true;

                            // Tech, pause and unload need every selected unit to qualify; one
                            // failure turns each off.
                            bool canTech2 = true;
                            bool canPause = true;
                            canUnload = true;
                            ForegroundObject obj = null;
                            for ( int i = 0; i < selectedObjs.Count; i++ )
                            {
                                obj = selectedObjs[ i ];
                                if ( obj.UnitData.Immutable.AvailableTechTypes.Length == 0 || obj.IsSelfBuilding )
                                    canTech2 = false;
                                if ( !obj.GetEffectiveCanPause() )
                                    canPause = false;
                                if ( obj.UnitData.Immutable.TransportCapacity <= 0 )
                                    canUnload = false;

                                // Buying survives only if every unit shares the first unit's type;
                                // a hero ship after the first owned by a different player turns it
                                // off.
                                if ( canBuy ) //only need to jettison stuff that's still capable of shopping
                                {
                                    if ( obj.UnitData.Immutable.Type != firstType )
                                        canBuy = false;
                                    else if ( selectedObjs[ 0 ].IsSelfBuilding && !selectedObjs[ 0 ].UnitData.Immutable.HasBuildQueue )
                                        canBuy = false;
                                    else if ( i != 0 && obj.UnitData.Immutable.IsHeroShip && obj.UnitData.PlayerNumber != selectedObjs[ 0 ].UnitData.PlayerNumber )
                                        canBuy = false;
                                }
                            }
                            canTech = canTech2;
                            canPlayPause = canPause;
                        }

                        this.CanBuy = canBuy;
                        this.CanTech = canTech;
                        this.CanUnload = canUnload;
                        this.CanGive = selectedObjs.Count > 0;

                        // The shared buy/tech button becomes tech when tech is possible, otherwise
                        // buy, enabled by CanBuy.
                        if ( CanTech )
                        {
                            this.BuyTechButton.Type = GameButtonType.Tech;
                            this.BuyTechButton.IsEnabled = true;
                        }
                        else
                        {
                            this.BuyTechButton.Type = GameButtonType.Buy;
                            this.BuyTechButton.IsEnabled = this.CanBuy;
                        }

                        //prod play pause - note that they both will have the same value for pausing, which is harmless
                        if ( canPlayPause )
                        {
                            // Pause is not offered here when buying is possible and the first
                            // unit's buy categories are fewer than row 1's buttons; otherwise it
                            // targets the first selected unit.
                            if ( this.CanBuy && selectedObjs[ 0 ].UnitData.Immutable.BuyCategories.Length < Instance.ButtonRows[ 1 ].Length )
                            { //don't allow pause here, because we already got the switch to pause/resume prod
                            }
                            else
                            {
                                ForegroundObject obj = selectedObjs[ 0 ];
                                if ( obj.GetEffectiveCanPause() )
                                {
                                    this.ProductionPlayPauseButton.Tag = obj;
                                    this.ProductionPlayPauseButton.SecondaryTag = null;
                                    this.ProductionPlayPauseButton.IsEnabled = true;
                                }
                            }
                        }

                        this.GiveButton.IsEnabled = CanGive;
                        this.UnloadButton.IsEnabled = this.CanUnload;

                        // Disabled buttons become blank, then the global row is rebuilt from these
                        // settings.
                        this.GiveButton.Type = this.GiveButton.IsEnabled ? GameButtonType.Give : GameButtonType.Blank;
                        this.ProductionPlayPauseButton.Type = this.ProductionPlayPauseButton.IsEnabled ? GameButtonType.ProductionPause : GameButtonType.Blank;
                        this.UnloadButton.Type = this.UnloadButton.IsEnabled ? GameButtonType.Unload : GameButtonType.Blank;
                        this.SetGlobalButtonRow();

                        //label the buy button of the type currently being placed
                        if ( this.IsHUDEnabled )
                        {
                            // In placement mode with a single-type template, the matching buy
                            // button from row 2 on is labelled with the placement text.
                            if ( this.InputMode == InputMode.ShipPlacement )
                            {
                                bool foundPlacementButton = false;
                                for ( int i = 2; i < ButtonRows.Count; i++ )
                                {
                                    GameButton[] buttonRow = ButtonRows[ i ];
                                    foreach ( GameButton button in buttonRow )
                                    {
                                        if ( button.Type != GameButtonType.BuyType || !( button.Tag is ForegroundUnitType ) )
                                            continue;
                                        ForegroundUnitType buttonUnitType = (ForegroundUnitType)button.Tag;
                                        // Only a template with exactly one placement is matched to
                                        // a button.
                                        if ( Instance.ShipPlacementConstructionTemplate != null && Instance.ShipPlacementConstructionTemplate.UnitPlacements.Count == 1 && Instance.ShipPlacementConstructionTemplate.UnitPlacements[ 0 ].RightItem == buttonUnitType.Immutable.Type )
                                        {
                                            foundPlacementButton = true;
                                            int textY = button.DrawBuyTypeText( buttonUnitType, this.renderer, selectedObjs, false, true, -1 );
                                            this.renderer.DrawDelayedGUIText( Language.ShipPlacement, LAYER_HIDDEN, textY - 18, Circle.UseAltColorForBuilding ? ColorMath.LightGreen : ColorMath.White, FontType.MediumInfo, DrawIn.ScreenUnits );
                                            break;
                                        }
                                    }
                                    // Stops the row search once the button was labelled.
                                    if ( foundPlacementButton )
                                        break;
                                }
                            }
                        }
                    }
                    #endregion

                    #region Planetary Summary

                    // The minimap and planetary summary are created lazily the first time this
                    // section runs.
                    if ( miniMap == null )
                        miniMap = new MiniMap();
                    if ( planetarySummary == null )
                        planetarySummary = new PlanetarySummary();
                    // The summary is recalculated once per game second, and while paused at most
                    // once per 1000 ms of real time. Example: last paused update at tick 50000
                    // allows the next after tick 51000.
                    if ( this.LastCurrentPlanetShipTypesGameSecond < this.GameSecond || ( this.RunStatus == RunStatus.Paused && LastPausedPlanetarySummaryUpdateRealMillisecond + 1000 < System.Environment.TickCount ) )
                    {
                        this.LastCurrentPlanetShipTypesGameSecond = this.GameSecond;
                        planetarySummary.Recalculate();
                        if ( this.RunStatus == RunStatus.Paused )
                            LastPausedPlanetarySummaryUpdateRealMillisecond = System.Environment.TickCount;
                    }

                    #endregion
                }
                
                #region Miscl Foreground Stuff

                // Status text drawn only with the HUD on, anchored to the screen rather than to
                // world positions.
                if ( this.IsHUDEnabled )
                {
                    bool isViewingUIForSomeoneElse = false;
                    // A note is shown when the UI being shown belongs to a different player than
                    // the logged-in one.
                    if ( Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) != Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessLoggedInAs) )
                    {
                        Player p = Instance.GetLocalPlayer(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
                        if ( p != null )
                        {
                            isViewingUIForSomeoneElse = true;
                            this.renderer.DrawDelayedGUIText( Language.Current.GetValue( "ViewingUIForPlayer" ) + p.Name, this.ViewportBaseWidth - 300, this.ShowGalaxyView ? this.BaseInfoY - 12 : this.ViewportBaseHeight - 10, Circle.UseAltColorForBuilding ? ColorMath.LightGreen : ColorMath.LightRed, FontType.TinyBold, DrawIn.ScreenUnits );
                        }
                    }
                    if ( this.ShowGalaxyView )
                    {
                        if ( this.inputMode == InputMode.FindShips )
                        {
                            this.renderer.DrawDelayedGUIText( Language.FindInstructions, 54, this.BaseInfoY - LAYER_NORMAL, Circle.UseAltColorForBuilding ? ColorMath.LightGreen : ColorMath.LightRed, FontType.TinyBold, DrawIn.ScreenUnits );
                        }
                        else
                        {
                            // The alternate-layout note says "your" for the local UI player's own
                            // layout, otherwise the player's index plus one.
                            if ( Instance.IndexOfAlternateGalaxyLayoutViewInUseByLocalPlayer != -1 )
                            {
                                this.renderer.DrawDelayedGUIText( ( Instance.IndexOfAlternateGalaxyLayoutViewInUseByLocalPlayer == Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) ? Language.AlternateGalaxyLayout_Your + " " : Language.StatPlayer + " " + (Instance.IndexOfAlternateGalaxyLayoutViewInUseByLocalPlayer+1) + " " ) + Language.AlternateGalaxyLayout, ViewportBaseWidth - 300, BaseInfoY - ( isViewingUIForSomeoneElse ? MAX_ONSCREEN_ALERTS : 12 ), Circle.UseAltColorForBuilding ? ColorMath.LightGreen : ColorMath.LightRed, FontType.TinyBold, DrawIn.ScreenUnits );
                            }
                            string fogOfWarText = "";
                            // Fog types not listed here leave the text empty.
                            switch ( this.Options.FowType )
                            {
                                case FogOfWarType.None:
                                    fogOfWarText = Language.Fow_None;
                                    break;
                                case FogOfWarType.Full:
                                    fogOfWarText = Language.Fow_Full;
                                    break;
                                case FogOfWarType.PlanetOwnershipAlwaysVisible:
                                    fogOfWarText = Language.Fow_PO;
                                    break;
                                case FogOfWarType.Extra:
                                    fogOfWarText = Language.Fow_Extra;
                                    break;
                            }
                            this.renderer.DrawDelayedGUIText( fogOfWarText, 54, this.BaseInfoY - 12, ColorMath.White, FontType.TinyBold, DrawIn.ScreenUnits );
                        }

                        //render planet priority
                        if ( this.InputMode == InputMode.PlanetPriority )
                        {
                            int priorityLevel = PlanetPriorityLevel;
                            // A negative priority level shows no cursor text; otherwise it picks
                            // the priority colour at that index.
                            if ( priorityLevel >= 0 )
                            {
                                this.renderer.DrawDelayedGUIText( Language.Current.GetValue("CursorPriority") + priorityLevel, ZenmevelMouseInput.NonGUIInstance.ScreenPoint.X - 12, ZenmevelMouseInput.NonGUIInstance.ScreenPoint.Y - 12, Planet.PlanetPriorityColorsInner[ priorityLevel ], FontType.TinyBold, DrawIn.ScreenUnits );
                            }
                        }
                        else if ( this.InputMode == InputMode.PlanetNotes )
                        {
                            this.renderer.DrawDelayedGUIText( Language.Header_notes, ZenmevelMouseInput.NonGUIInstance.ScreenPoint.X - 12, ZenmevelMouseInput.NonGUIInstance.ScreenPoint.Y - 12, ColorMath.White, FontType.TinyBold, DrawIn.ScreenUnits );
                        }
                    }

                    //flare display under cursor
                    if ( this.InputMode == InputMode.Flare )
                    {
                        // The tiny flare image is offset 16 up and left and drawn from its
                        // upper-left corner just under the cursor.
                        this.renderer.DrawImage( Flare.flareImageTiny, ZenmevelMouseInput.NonGUIInstance.ScreenPoint.X - 16, ZenmevelMouseInput.NonGUIInstance.ScreenPoint.Y - 16, ShaderType.Normal, Circle.RotationDegreesFloatNonSim, DrawFrom.UpperLeftScreen, DrawLayer.JustUnderMouseCursor );
                    }
                }

                if ( this.IsHUDEnabled )
                {
                    //selection rectangle
                    if ( this.SelectionRectangle.Width > 0 && !this.ShowGalaxyView )
                    {
                        // Selection rectangle outline and allegiance counts, shown whenever it has
                        // any width; counting itself needed both sides above 10.
                        this.ApplyNoZoomTransform();

                        Color lineColor = ColorMath.SelectionBox;
                        this.renderer.DrawLineHorizontal( this.SelectionRectangle.X, this.SelectionRectangle.Right, this.SelectionRectangle.Y, 1, lineColor, DrawIn.GameUnits, DrawLayer.JustUnderMouseCursor );
                        this.renderer.DrawLineHorizontal( this.SelectionRectangle.X, this.SelectionRectangle.Right, this.SelectionRectangle.Bottom, 1, lineColor, DrawIn.GameUnits, DrawLayer.JustUnderMouseCursor );
                        this.renderer.DrawLineVertical( this.SelectionRectangle.X, this.SelectionRectangle.Y, this.SelectionRectangle.Bottom, 1, lineColor, DrawIn.GameUnits, DrawLayer.JustUnderMouseCursor );
                        this.renderer.DrawLineVertical( this.SelectionRectangle.Right, this.SelectionRectangle.Y, this.SelectionRectangle.Bottom, 1, lineColor, DrawIn.GameUnits, DrawLayer.JustUnderMouseCursor );
                        // The count text sits 10 above the mouse position.
                        ZenmevelPoint selectionTextMidpoint = ZenmevelMouseInput.NonGUIInstance.ScreenPoint;
                        selectionTextMidpoint.Y -= 10;
                        string mainSelectionBoxText = "";
                        string alliedSelectionBoxText = "";
                        string enemySelectionBoxText = "";
                        int mainSelectionSize = 0;
                        int alliedSelectionSize = 0;
                        int enemySelectionSize = 0;
                        if ( this.SelectionRectangleAllMy > 0 )
                        {
                            // Each group shows its armed count, then its unarmed count in
                            // parentheses when above zero. Example: 12 own units with 9 armed
                            // gives 9 (3).
                            int diff = this.SelectionRectangleAllMy - this.SelectionRectangleMilitaryMy;
                            mainSelectionBoxText += Language.Selection_My + this.SelectionRectangleMilitaryMy.ToString( "#,##0" ) + ( diff > 0 ? " (" + diff.ToString( "#,##0" ) + ")" : "" );
                            mainSelectionSize = this.renderer.MeasureGUIText( mainSelectionBoxText, FontType.TinyBold ).Width;
                        }
                        if ( this.SelectionRectangleAllAllied > 0 )
                        {
                            // Groups after the first are separated by four spaces.
                            if ( mainSelectionBoxText.Length > 0 )
                                alliedSelectionBoxText += "    ";
                            int diff = this.SelectionRectangleAllAllied - this.SelectionRectangleMilitaryAllied;
                            alliedSelectionBoxText += Language.Selection_Allied + this.SelectionRectangleMilitaryAllied.ToString( "#,##0" ) + ( diff > 0 ? " (" + diff.ToString( "#,##0" ) + ")" : "" );
                            alliedSelectionSize = this.renderer.MeasureGUIText( alliedSelectionBoxText, FontType.TinyBold ).Width;
                        }
                        if ( this.SelectionRectangleAllEnemy > 0 )
                        {
                            //a player can see the number of enemies if they either have vision on them, or full vision over their system
                            bool canSeeEnemies = Instance.Options.FowType == FogOfWarType.None;
                            // Enemy counts need no fog, or ownership or scouts, plus a non-blind
                            // unit when fog is on; otherwise "???" is shown.
                            if ( !canSeeEnemies && this.LocalCurrentPlanetNonSim != null )
                            {
                                canSeeEnemies = Player.AreSameTeam( this.LocalCurrentPlanetNonSim.ControllingPlayer, Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) );
                                PlanetUnitRollup team0 = LocalCurrentPlanetNonSim.TeamUnits[ 0 ];

                                if ( !canSeeEnemies && team0.HumanAlliedScouts.Count > 0 )
                                    canSeeEnemies = true;

                                if ( canSeeEnemies && Instance.Options.FowType != FogOfWarType.None )
                                    canSeeEnemies = team0.HumanAlliedNonBlind.Count > 0;
                            }
                            if ( mainSelectionBoxText.Length > 0 || alliedSelectionBoxText.Length > 0 )
                                enemySelectionBoxText += "    ";
                            int diff = this.SelectionRectangleAllEnemy - this.SelectionRectangleMilitaryEnemy;
                            enemySelectionBoxText += Language.Selection_Enemy + ( canSeeEnemies ? this.SelectionRectangleMilitaryEnemy.ToString( "#,##0" ) + ( diff > 0 ? " (" + diff.ToString( "#,##0" ) + ")" : "" ) : "???" );
                            enemySelectionSize = this.renderer.MeasureGUIText( enemySelectionBoxText, FontType.TinyBold ).Width;
                        }
                        // If the mouse is farther from the left edge than the right, the text is
                        // shifted left by its total width so it ends at the mouse.
                        if ( Math.Abs( ZenmevelMouseInput.NonGUIInstance.WorldPoint.X - this.SelectionRectangle.X ) > Math.Abs( ZenmevelMouseInput.NonGUIInstance.WorldPoint.X - this.SelectionRectangle.Right ) )
                        {//if it's fuher from the left than the right, we need to adjust our starting point to account for the right side
                            selectionTextMidpoint.X -= ( mainSelectionSize + alliedSelectionSize + enemySelectionSize );
                        }

                        // Groups are drawn left to right in blue, yellow and red, each advancing
                        // by its measured width.
                        if ( mainSelectionBoxText != "" )
                        {
                            this.renderer.DrawDelayedGUIText( mainSelectionBoxText, selectionTextMidpoint.X, selectionTextMidpoint.Y, ColorMath.YouBlue, FontType.TinyBold, DrawIn.ScreenUnits );
                            selectionTextMidpoint.X += mainSelectionSize;
                        }
                        if ( alliedSelectionBoxText != "" )
                        {
                            this.renderer.DrawDelayedGUIText( alliedSelectionBoxText, selectionTextMidpoint.X, selectionTextMidpoint.Y, ColorMath.AlliesYellow, FontType.TinyBold, DrawIn.ScreenUnits );
                            selectionTextMidpoint.X += alliedSelectionSize;
                        }
                        if ( enemySelectionBoxText != "" )
                        {
                            this.renderer.DrawDelayedGUIText( enemySelectionBoxText, selectionTextMidpoint.X, selectionTextMidpoint.Y, ColorMath.EnemyRed, FontType.TinyBold, DrawIn.ScreenUnits );
                            selectionTextMidpoint.X += enemySelectionSize;
                        }
                    }
                }

                //whiteout amount
                if ( !this.ShowGalaxyView && this.LocalCurrentPlanetNonSim != null && LocalCurrentPlanetNonSim.WhiteoutAmount > 0 && !Instance.GameSettings.ReduceVisualStimulation )
                {
                    // Whiteout fades by one step per drawn frame and uses the amount for alpha and
                    // every colour channel. Example: 200 clears after 200 frames.
                    this.ApplyNoZoomTransform();
                    this.renderer.DrawLineVertical( ViewportBaseWidth / 2, 0, ViewportBaseWidth, ViewportBaseWidth, ColorMath.FromARGB( LocalCurrentPlanetNonSim.WhiteoutAmount, LocalCurrentPlanetNonSim.WhiteoutAmount, LocalCurrentPlanetNonSim.WhiteoutAmount, LocalCurrentPlanetNonSim.WhiteoutAmount ), DrawIn.ScreenUnits, DrawLayer.Whiteout );
                    LocalCurrentPlanetNonSim.WhiteoutAmount--;
                }

                #endregion
                #endregion
            }
            finally
            {
                // Always cleared, even if drawing threw, so the next call is not blocked by the
                // guard.
                IsRendering = false;
            }
        }
    }
