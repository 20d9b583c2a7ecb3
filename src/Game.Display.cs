using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Zenmevel.Universal;
using System.Runtime.InteropServices;
using UnityEngine;

public partial class Game
{
    private void DrawDebugText()
    {
        // The text is rebuilt at most five times a second, and between rebuilds the last text is
        // drawn again as is.
        if ( (DateTime.Now - this.lastDebugTextTime).TotalMilliseconds < 200 )
        {
            // nothing to do, less than a fifth of a second
        }
        else
        {
            lastDebugTextTime = DateTime.Now; //Also works as the check for whether we should update the text
            
            // The simulation's pending text is only taken while running, and it is cleared, so
            // each pending text is shown once.
            if ( this.NextDebugText != "" && this.RunStatus == RunStatus.Running )
            {
                DebugText = this.NextDebugText;
                this.NextDebugText = "";
            }
            
            string test = this.DebugText;
            // The detailed stats win over the network stats when both are on.
            if ( this.DebugOutputOn )
            {
                int imageCount, textureCount, customCount, permanentCount;
                GameImage.CountImagesInUnmanagedMemory( out imageCount, out textureCount, out customCount, out permanentCount );
                StringBuilder bob = new StringBuilder();
                bob.AppendLine();
                bob.AppendLine( "------------- COMMANDS -----------------" );
                bob.Append( "Commands Issued / Redundant / AI: " ).Append( CommandSentCount.ToString( "#,##0" ) ).Append( " / " ).
                    Append( RedundantCommandCount.ToString( "#,##0" ) ).Append( " / " ).AppendLine( AICommandSentCount.ToString( "#,##0" ) );
                bob.Append( "Turn / Processing Turn (Cycle) / GameSecond: " ).Append( Turn.ToString( "#,##0" ) ).Append( " / " ).
                    Append( ProcessingTurn.ToString( "#,##0" ) ).Append( " (" ).Append( ProcessCycle ).Append( ") / " ).
                    AppendLine( Instance.GameSecond.ToString( "#,##0" ) );
                bob.Append( "Cycles Per Turn / Second / Perf Profile: " ).Append( CurrentCyclesPerTurn ).Append( " / " ).
                    Append( Instance.Options.Performance.CyclesPerSecond.ToString() ).Append( " / " ).
                    AppendLine( Instance.Options.Performance.Text );
                bob.AppendLine( "------------- GAME SPEED -----------------" );
                bob.Append( "FPS: " ).Append( AverageFramesPerSecond.ToString( "0.0" ) ).
                    Append( "Game vs Realtime Speed: " ).Append( Instance.Options.Performance.currentRunScale.ToString( "0" ) ).Append( "%" ).
                    Append( " Delta Time: " ).Append( Instance.GameDeltaTime.ToString( "0.0000" ) ).
                    Append( " Direct Draws: " ).Append( ( DelayedRenderer.LastDirect_RendererCount + DelayedRenderer.LastDirect_TextCount ).ToString() ).
                    Append( " Direct Texture Swaps: " ).AppendLine( DelayedRenderer.LastDirect_MaterialSetCount.ToString() );
                bob.Append( "Managed Memory: " ).Append( GC.GetTotalMemory( false ).ToString( "#,##0" ) ).Append( " / Max Gen: " ).Append( GC.MaxGeneration.ToString() ).
                    Append( " / Collect0: " ).Append( GC.CollectionCount( 0 ).ToString() ).Append( " / CollectMax: " ).AppendLine( GC.CollectionCount( GC.MaxGeneration ).ToString() );
                bob.Append( "Active Images In Unmanaged Mem: " ).Append( imageCount.ToString( "#,##0" ) ).Append( " / Inactive: " ).Append( textureCount.ToString( "#,##0" ) ).
                    Append( " / Custom: " ).Append( customCount.ToString( "#,##0" ) ).Append( " / Permanent: " ).AppendLine( permanentCount.ToString( "#,##0" ) );
                bob.Append( "Last Process/Render MS: " ).Append( LastProcessCycleMS ).Append( "/" ).AppendLine( LastRenderMS.ToString() );
                bob.Append( "Last Turn Avg Process/Render MS: " ).Append( AvgTurnProcessCycleMS ).Append( "/" ).AppendLine( AvgTurnRenderMS.ToString() );
                bob.Append( "Max Process/Render MS: " ).Append( MaxProcessCycleMS ).Append( "(" ).Append( MaxProcessCycleCycle ).Append( ")/" ).AppendLine( MaxRenderMS.ToString() );
                if ( NumberSkippedCallsWhileApplicationDoesNotHaveFocus > 0 )
                    bob.Append( "Skipped Frames While Application Did Not Have Focus: " ).AppendLine( NumberSkippedCallsWhileApplicationDoesNotHaveFocus.ToString( "#,##0" ) );
                bob.Append( "Last Turn Part/Full MS (Max): " ).Append( LastTurnPartMS ).Append( "/" ).Append( LastTurnFullMS.ToString() ).
                    Append( "(" ).Append( MaxTurnPartMS ).Append( "/" ).Append( MaxTurnFullMS.ToString() ).AppendLine( ")" );
                bob.AppendLine( "------------- MISC STATS -----------------" );
                bob.Append( "Total Ships In Game: " ).AppendLine( GlobalShipCount.ToString( "#,##0" ) );
                bob.Append( "AI Guard / Spec F. / Free / Train / Mov. Train / Cold Store: " ).Append( this.NumberAIGuardingShips.ToString( "#,##0" ) ).
                    Append( " / " ).Append( this.NumberAISpecialForcesShips.ToString( "#,##0" ) ).
                    Append( " / " ).Append( this.NumberAIFreeShips.ToString( "#,##0" ) ).Append( " / " ).Append( this.NumberAIAstroTrains.ToString( "#,##0" ) ).
                    Append( " / " ).Append( this.NumberAIAstroTrainsMoving.ToString( "#,##0" ) ).
                    Append( " / " ).AppendLine( this.NumberAIColdStorageShips.ToString( "#,##0" ) );
                bob.Append( "Total Other Moving Objects In Game: " ).AppendLine( NumberOtherMovingObjects.ToString( "#,##0" ) );
                bob.Append( "Total Collisions / Skipped Collisions: " ).Append( CollisionsSoFar.ToString( "#,##0" ) ).Append( " / " ).AppendLine( NumberOutstandingCollisions.ToString( "#,##0" ) );
                bob.Append( "Host? / AI Running? / Full AI Sync (Game Secs Ago): " ).Append( IsGameHostNonSim ).Append( " / " ).Append( AILoop.Instance.IsAIRunning.ToString() ).Append( " / " ).AppendLine( ( this.GameSecond - this.LastFullAISyncGameSecond ).ToString() );
                bob.Append( "Messages (Unit Updates) Queued For AI ( Main / AI Thread ) : " ).Append( AILoop.Instance.QueuedCommands.Count.ToString( "#,##0" ) ).Append( " (" ).Append( AILoop.Instance.QueuedUnitUpdates.Count.ToString("#,##0") ).
                    Append( ") / " ).Append( AILoop.Instance.AIThreadQueuedCommandCount.ToString( "#,##0" ) ).Append( " (" ).Append( AILoop.Instance.AIThreadQueuedUnitUpdateCount.ToString("#,##0") ).AppendLine( ")" );
                bob.Append( "Reusable New/Reused Objects : " ).Append( DatabaseContent.NewReusableObjects.ToString( "#,##0" ) ).Append( " / " ).AppendLine( DatabaseContent.ReusedObjects.ToString( "#,##0" ) );
                bob.Append( "Starfield Seed / Cur Zoom: " ).Append( Starfield.LastStarfieldSeed ).Append( " / " ).AppendLine( this.Zoom.ToDoubleNonSim().ToString( "0.0##" ) );
                bob.Append( "Current Music Track / Number Disk Threads : " ).Append( currentMusic == null ? "None" : currentMusic.PartialFilename ).Append( " / " ).AppendLine( Instance.inProgressWWWCount.ToString() );
                bob.Append( "Screen / Viewport : " ).Append( this.ActualWidth ).Append( "x" ).Append( ActualHeight ).Append( "x" ).Append( ViewportWidth ).Append( "x" ).Append( ViewportHeight ).AppendLine();
                if ( Instance.LocalCurrentPlanetNonSim != null )
                {
                    Planet p = Instance.LocalCurrentPlanetNonSim;
                    bob.Append( "Planet: Subcommander: " ).Append( p.SubcommanderType.ToString() );
                    if ( p.PreviouslyPerformedHackingTypes.Count > 0 )
                    {
                        bob.Append( " previous_hacks:" );
                        for ( int i = 0; i < p.PreviouslyPerformedHackingTypes.Count; i++ )
                        {
                            if ( i > 0 ) bob.Append( "," );
                            bob.Append( p.PreviouslyPerformedHackingTypes[ i ].ToString() );
                        }
                    }
                    bob.AppendLine();
                }
                test += bob.ToString();
            }
            else if ( this.NetworkOutputOn )
            {
                test += "\n\n" + "**************CLIENT**************" + "\n" + NetworkClientWrapper.Instance.GetPerformanceString();
                test += "\n" + "**************SERVER**************" + "\n" + NetworkServerWrapper.Instance.GetPerformanceString();
            }
            this.lastDebugText = test;
        }

        //Now this part just draws the last-updated text, there's a certain degeneracy here, but that's intentional,
        //  to prevent jumpiness and draw our attention to the areas that are important and easier to read
        if ( this.lastDebugText != "" )
        {
            float x, y;
            // The text sits to the right of the alerts window when that window is shown, and
            // otherwise below the resource window.
            if ( AlertsWindow.Instance.ShouldBeDrawnNextGUIFrame )
            {
                x = AlertsWindow.Instance.Bounds.xMax + 16;
                y = AlertsWindow.Instance.Bounds.y;
            }
            else
            {
                x = ResourceWindow.Instance.Bounds.x;
                y = ResourceWindow.Instance.Bounds.yMax + 16;
            }
            // The width allowed is what is left from x to the right edge of the screen.
            renderer.DrawDelayedGUITextAutosized( lastDebugText, Mathf.RoundToInt( x ), Mathf.RoundToInt( y ), Mathf.FloorToInt( this.ActualWidth - x ),
                AnchorLocation.DownLeft, ColorMath.LightGray, FontType.SmallInfo, DrawIn.ScreenUnits, 6 );
        }
    }


    public void InitializeImages()
    {
        //If these image fields are null, we should load them, this prevents us from loading them for the main menu
        //  since images are one of the major things that can only be allocated/deallocated on the main thread
        if ( metalImageSmall == null) metalImageSmall = this.GetGameImage( "MetalSmall", TextureWrapMode.Clamp );
        if ( aiLevelImageSmall == null) aiLevelImageSmall = this.GetGameImage( "AILevelSmall", TextureWrapMode.Clamp );
        if ( knowledgeImageSmall == null) knowledgeImageSmall = this.GetGameImage( "KnowledgeSmall", TextureWrapMode.Clamp );
        if ( hackingImageSmall == null) hackingImageSmall = this.GetGameImage( "HackingSmall", TextureWrapMode.Clamp );
        // Any missing frame causes the whole set to be loaded again, since the counters rotate
        // through every index.
        if (energyImages == null || energyImages[ 0 ] == null || energyImages[ 1 ] == null || energyImages[ 2 ] == null)
        {
            //these two need special processing because of how they rotate
            energyImages = new GameImage[3];
            energyImages[ 0 ] = this.GetGameImage( "Energy1", TextureWrapMode.Clamp );
            energyImages[ 1 ] = this.GetGameImage( "Energy2", TextureWrapMode.Clamp );
            energyImages[ 2 ] = this.GetGameImage( "Energy3", TextureWrapMode.Clamp );
        }
        if (gatherPointImages == null || gatherPointImages[ 0 ] == null || gatherPointImages[ 1 ] == null ||
		    gatherPointImages[ 2 ] == null || gatherPointImages[ 3 ] == null || gatherPointImages[ 4 ] == null)
        {
            //these two need special processing because of how they rotate
            gatherPointImages = new GameImage[5];
            gatherPointImages[ 0 ] = this.GetGameImage( "Resources/GatherPoint/1", TextureWrapMode.Clamp );
            gatherPointImages[ 1 ] = this.GetGameImage( "Resources/GatherPoint/2", TextureWrapMode.Clamp );
            gatherPointImages[ 2 ] = this.GetGameImage( "Resources/GatherPoint/3", TextureWrapMode.Clamp );
            gatherPointImages[ 3 ] = this.GetGameImage( "Resources/GatherPoint/4", TextureWrapMode.Clamp );
            gatherPointImages[ 4 ] = this.GetGameImage( "Resources/GatherPoint/5", TextureWrapMode.Clamp );
        }
        Planet.InitializeImages();
        ForegroundObject.InitializeImages();

    }



    private void DrawMinimap()
    {
        // The minimap object is made before the HUD check, so it is there even while the HUD is
        // hidden.
        if (miniMap == null) miniMap = new MiniMap();

        if ( !IsHUDEnabled ) return;
        IsDrawingMinimap = true;
        // The override is cleared each frame and set only while the galaxy view key is held and
        // the galaxy view is shown.
        miniMap.OverridePlanet = null;
        if ( Instance.ActiveKeyBinds[ (int)KeyBind.GalaxyView ] )
        {
            if ( Instance.ShowGalaxyView )
            {
                miniMap.OverridePlanet = Instance.HoverPlanet;
            }
        }
        miniMap.Render( renderer );
	}

    private void RenderOtherMoving()
    {
        // In wormholes-only visibility, no shots, explosions or other moving objects are drawn.
        if ( this.currentVisNonSim == FoWVisibilityType.WormholesOnly )
            return;
        this.ApplyZoomTransform();
        List<OtherObject> oo = LocalCurrentPlanetNonSim.FgOtherShotsExplosions;
        DrawLayer drawLayer;
        OtherObject oth;
        for ( int i = 0; i < oo.Count; i++ )
        {
            oth = oo[ i ];
            // Shots and explosions are only drawn in normal visibility and when their hide setting
            // is off.
            if ( oth.TypeData.IsShot && ( GameSettings.HideShots || this.currentVisNonSim != FoWVisibilityType.Normal ) )
                continue;
            if ( oth.TypeData.IsExplosion )
            {
                if ( GameSettings.HideExplosions || this.currentVisNonSim != FoWVisibilityType.Normal )
                    continue;
                if ( this.renderer.IsFarZoom )
                    drawLayer = DrawLayer.FarZoomExplosionsBySeriesSorted;
                else
                    drawLayer = DrawLayer.MainExplosionsBySeriesSorted;
            }
            else
            {
                if ( this.renderer.IsFarZoom )
                    drawLayer = DrawLayer.FarZoomOtherMovingBySeriesSorted;
                else
                    drawLayer = DrawLayer.MainOtherMovingBySeriesSorted;
            }
            // DidRender is only set for objects that actually reach Render.
            oth.DidRender = true;
            oth.Render( this.renderer, drawLayer );
        }
        oo = LocalCurrentPlanetNonSim.FgOtherMoving;
        for ( int i = 0; i < oo.Count; i++ )
        {
            oth = oo[ i ];
            if ( oth.TypeData.IsShot && ( GameSettings.HideShots || this.currentVisNonSim != FoWVisibilityType.Normal ) )
                continue;
            if ( oth.TypeData.IsExplosion )
            {
                if ( GameSettings.HideExplosions || this.currentVisNonSim != FoWVisibilityType.Normal )
                    continue;
                if ( this.renderer.IsFarZoom )
                    drawLayer = DrawLayer.FarZoomExplosionsBySeriesSorted;
                else
                    drawLayer = DrawLayer.MainExplosionsBySeriesSorted;
            }
            else
            {
                if ( this.renderer.IsFarZoom )
                    drawLayer = DrawLayer.FarZoomOtherMovingBySeriesSorted;
                else
                    drawLayer = DrawLayer.MainOtherMovingBySeriesSorted;
            }
            oth.DidRender = true;
            oth.Render( this.renderer, drawLayer );
        }
    }

    private void RenderShipToShipLines( List<ForegroundObject>[] fgObjects )
    {
        this.ApplyZoomTransform();
        List<ForegroundObject> fgs;
        for (int p=0;p<fgObjects.Length;p++)
        {
            fgs = fgObjects[p];
            ForegroundObject fgo;
            for (int i = 0; i < fgs.Count; i++ )
            {
                fgo = fgs[ i ];
                // Outside normal visibility, units from other teams and minor factions are hidden,
                // except stationary non-module units that existed before their planet and cold
                // storage planet were last scouted.
                if ( this.currentVisNonSim != FoWVisibilityType.Normal
                    && ( !Player.AreSameTeam( fgo.UnitData.PlayerNumber, Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
                      || fgo.ActionStatus == ActionStatus.MinorFaction )
                    && ( !( fgo.UnitData.MoveSpeed <= 0 && fgo.UnitData.Immutable.ShipType != ShipType.ShipModule ) || //WE DO include ship modules here, since they are more like a ship in behavior
                    ( fgo.CurrentPlanet == null || fgo.ExistedSinceGameSecond > fgo.CurrentPlanet.LastScoutedGameSecond ) &&
                    ( fgo.ColdStoragePlanet == null || fgo.ExistedSinceGameSecond > fgo.ColdStoragePlanet.LastScoutedGameSecond ) ) )
                    continue;
                fgo.RenderShipToShipLines( this.renderer );
            }
        }
    }

    public void DrawLobby()
    {
        if ( !LobbyOptions.Instance.ShouldBeDrawnNextGUIFrame )
            return;
        // The flag blocks reentrant drawing, and the finally block resets it even if a draw
        // throws.
        if ( IsRendering )
            return;
        this.IsRendering = true;
        try
        {
            this.RenderLobbyStarfield();
            this.RenderLobbyPlanets();
            this.RenderLobbyPlanetHoverText();
        }
        finally
        {
            this.IsRendering = false;
        }
    }
    private void RenderLobbyPlanetHoverText()
    {
        ApplyNoZoomTransform();
        Planet activePlanet = null;
        foreach ( Planet p in planets )
        {
            if ( p.ShowGalaxyTextAbove && !p.IsObstacle )
            {
                activePlanet = p;
                // The suffix shows the starting bonus ship and hop count. A path of N planets is
                // N-1 hops, and when neither applies the suffix is left out.
                string text = p.Name + ( HoverPlanetPathNonSim.Count <= 1 && p.StartingBonusShipType == 0 ? "" : " (" +
                    ( p.StartingBonusShipType == 0 ? "" : ShipTypeData.Dictionary[ (int)p.StartingBonusShipType ].Name + ( HoverPlanetPathNonSim.Count > 1 ? " " : "" ) ) +
                        ( HoverPlanetPathNonSim.Count > 1 ? ( HoverPlanetPathNonSim.Count - 1 ) + " " + Language.Hops : "" ) + ")" );
                int width = renderer.MeasureGUIText( text, FontType.Normal ).Width;
                int centerX = p.DisplayOnly_EffectiveGalaxyLocationCenter.X, y = p.DisplayOnly_EffectiveGalaxyLocationCenter.Y;
                y -= 30;
                // The label is moved left to stay clear of the lobby player window, and then
                // clamped to at least 40 pixels from the left edge.
                if ( centerX + width > LobbyPlayer.Instance.Bounds.x ) centerX = Mathf.RoundToInt( LobbyPlayer.Instance.Bounds.x ) - width;
                if ( centerX < 40 ) centerX = 40;
                if ( y < 0 ) y = 0; if ( centerX < 0 ) centerX = 0;
                renderer.DrawDelayedGUITextAutosized( text, centerX, y, 10000,
                    AnchorLocation.Down, ColorMath.LightBlue, FontType.SmallInfo, DrawIn.ScreenUnits, 6 );
            }
        }
        // The last planet showing galaxy text becomes the hover planet, and null when there is
        // none.
        Instance.HoverPlanet = activePlanet;
    }
    private int RenderLobbyPlanets()
    {
        int numberRendered = 0;
        ApplyNoZoomTransform();
        // Obstacles are drawn first so they sit behind the circles, lines and planets.
        foreach ( Planet p in planets )
        {
            if ( p.IsObstacle )
                p.RenderGalaxyView( renderer, true); //Do obstacles first, so they are behind everything
        }
        foreach ( Planet p in planets )
            p.RenderGalaxyViewCircle( renderer, true );
        if ( HoverPlanetPathNonSim != null && HoverPlanetPathNonSim.Count > 0 )
        {
            Planet previous = null;
            bool allLinksAreValid = true;
            // The path is only drawn when every step in it is a link humans can see; one hidden
            // link hides the whole path.
            foreach ( Planet p in HoverPlanetPathNonSim )
            {
                if ( previous != null )
                {
                    if ( !previous.HumansCanSeeLinkTo(p) )
                    {
                        allLinksAreValid = false;
                        break;
                    }
                }
                previous = p;
            }
            if ( allLinksAreValid )
            {
                previous = null;
                foreach ( Planet p in HoverPlanetPathNonSim )
                {
                    if ( previous != null )
                    {
                        renderer.DrawLineAngled( previous.DisplayOnly_EffectiveGalaxyLocationCenter.X, previous.DisplayOnly_EffectiveGalaxyLocationCenter.Y,
                            p.DisplayOnly_EffectiveGalaxyLocationCenter.X, p.DisplayOnly_EffectiveGalaxyLocationCenter.Y,
                            4, ColorMath.HoverPlanetPath, DrawIn.ScreenUnits, DrawLayer.GalaxyViewHighlightedPathsBySeries );
                    }
                    previous = p;
                }
            }
        }
        else
        {
            Planet playerPlanet = null;
            foreach ( Planet p in this.planets )
            {
                // The match is stored in currentPlanetLobbyNonSim, and playerPlanet stays null
                // here, so the adjacency check below always treats it as null.
                if ( p.ControllingPlayer == Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
                {
                    currentPlanetLobbyNonSim = p;
                    break;
                }
            }
            if ( HoverPlanet != null && HoverPlanet.LinkedPlanets != null && (HoverPlanet == playerPlanet || playerPlanet == null ) )
            {
                foreach ( Planet p in HoverPlanet.LinkedPlanets )
                {
                    if ( HoverPlanet.HumansCanSeeLinkTo(p) )
                    {
                        renderer.DrawLineAngled( HoverPlanet.DisplayOnly_EffectiveGalaxyLocationCenter.X, HoverPlanet.DisplayOnly_EffectiveGalaxyLocationCenter.Y,
                            p.DisplayOnly_EffectiveGalaxyLocationCenter.X, p.DisplayOnly_EffectiveGalaxyLocationCenter.Y, 3, 
                            ColorMath.HoverPlanetAdjacent, DrawIn.ScreenUnits, DrawLayer.GalaxyViewHighlightedPathsBySeries );
                    }
                }
            }
        }
        foreach ( Planet p in planets )
        {
            if ( !p.IsObstacle )
            {
                p.RenderGalaxyView( renderer, true );
                numberRendered++;
            }
        }

        ApplyNoZoomTransform();
        foreach ( Planet p in planets )
        {
            if (p.IsValidStartingPosition && p.LinkedPlanets != null)
            {
                int linkCount = 0;
                // Offroad links are not counted. The color goes green at up to 2, blue at 3,
                // orange at 4 to 5, and red above that.
                for (int i=0;i<p.LinkedPlanets.Count;i++)
                    if ( !p.LinkedPlanets[ i ].IsOffroad ) linkCount++;

                renderer.DrawDelayedGUITextAutosized( "x" + linkCount, p.DisplayOnly_EffectiveGalaxyLocationCenter.X + 8, p.DisplayOnly_EffectiveGalaxyLocationCenter.Y + 10, 10000,
                    AnchorLocation.DownLeft, linkCount <= 2 ? ColorMath.LightGreen : linkCount <= 3 ? ColorMath.LightBlue : linkCount <= 5 ? ColorMath.LightOrange : ColorMath.LightRed,
                    FontType.TinyBold, DrawIn.ScreenUnits, 6 );
            }
        }

        return numberRendered;
    }

    private void RenderLobbyStarfield()
    {
        ApplyNoZoomTransform();
        Starfield.RenderGalaxyView( renderer, true );
    }




    /// <summary>
    /// The X of the current viewable viewport
    /// </summary>
    public int ViewportX
    {
        get
        {
            return this.viewportX; //this is calculated in RecalculateViewport when the viewport centerX/centerY change
        }
    }
    /// <summary>
    /// The Y of the current viewable viewport
    /// </summary>
    public int ViewportY
    {
        get
        {
            return this.viewportY; //this is calculated in RecalculateViewport when the viewport centerX/centerY change

        }
    }
    /// <summary>
    /// The viewable (adjusted for zoom) width of the current viewport
    /// </summary>
    public int ViewportWidth
    {
        get
        {
            return this.viewportWidth; //Since viewport width changes when you zoom, for rules purposes this is the one you'll usual want
                                       //EDITORS: this is calculated in RecalculateViewport when the viewport centerX/centerY change, or when zoom changes
        }
    }
    /// <summary>
    /// The viewable (adjusted for zoom) height of the current viewport
    /// </summary>
    public int ViewportHeight
    {
        get
        {
            return this.viewportHeight;
        }
    }
    /// <summary>
    /// The width of the window out of a normalized MIN_WIDTH base 
    /// </summary>
    public int ViewportBaseWidth
    {
        get
        {
            return this.viewportBaseWidth;
        }
    }
    /// <summary>
    /// The height of the window out of a normalized MIN_HEIGHT base 
    /// </summary>
    public int ViewportBaseHeight
    {
        get
        {
            return this.viewportBaseHeight;
        }
    }
    /// <summary>
    /// The center X of the game world that the camera is showing. If you want to make it so the point (0,0)
    /// is in the center, have the camera start there.
    /// </summary>
    public int ViewportCenterX
    {
        get
        {
            return this.viewportCenterX;
        }
    }
    /// <summary>
    /// The center Y of the game world that the camera is showing. If you want to make it so the point (0,0)
    /// is in the center, have the camera start there.
    /// </summary>
    public int ViewportCenterY
    {
        get
        {
            return this.viewportCenterY;
        }
    }

    //Zoom
    /// <summary>
    /// This just returns the current zoom, you don't have to worry about targetting into the future etc
    /// </summary>
    public FInt Zoom
    {
        get
        {
            return this.zoom;
        }
    }
    /// <summary>
    /// Returns zoom, but will give targetZoom instead IF we are currently zooming in the direction that IsForZoomIn is saying
    /// </summary>
    public FInt GetEffectiveAdditiveZoom( bool IsForZoomIn )
    {
        if ( this.isTargetZooming )
        {
            // Comparing the bool result of zoom < targetZoom with IsForZoomIn gives the target
            // only when the zoom in progress moves the same way the caller asks about.
            if ( zoom < targetZoom == IsForZoomIn )
                return targetZoom; //If we are target zooming in the direction we specified they want, return that
            else
                return zoom; //Otherwise, return the current zoom
        }
        else
            return zoom;
    }
    /// <summary>
    /// When you set current zoom, the viewport is automatically recalculated
    /// </summary>
    public void SetZoomWithSpeed( FInt value, bool GoImmediately, bool CenterZoom, FInt Speed )
    {
        // The cursor's screen point is saved even when zooming right away, because a later
        // targeted zoom in anchors on this point.
        this.nonCenterZoomScreenPoint = ZenmevelMouseInput.NonGUIInstance.ScreenPoint;
        if ( GoImmediately)
        {
            //Clear out the target zoom
            this.targetZoom = Mat.Zero;
            this.targetZoomSpeed = Mat.Zero;
            this.isTargetZooming = false;
            // An immediate zoom sets center zooming, so no cursor-based viewport shift follows
            // from it.
            isCenterZooming = true; //we are changing the camera anyway
            SetZoomInner( value );
        }
        else
        {
            this.targetZoom = value;
            this.targetZoomSpeed = Speed;
            this.isTargetZooming = true;
            this.isCenterZooming = CenterZoom;
        }
    }
    private void SetZoomInner(FInt value)
    {
        // A frame is only forced when the value really changes; after this, zoom is clamped
        // between MaxZoom and one.
        if ( zoom != value ) IsThereAnyReasonToDrawAFrameRightNow = true; //force draw if we're actually zooming
        this.zoom = value;
        // One is the closest zoom allowed, and MaxZoom, the smaller value, is the farthest out.
        if ( this.zoom > Mat.One )
            this.zoom = Mat.One;
        if ( this.zoom < MaxZoom )
            this.zoom = MaxZoom;
        RecalculateViewport();
    }
    //Called from the input static frame handler if relevant
    public void CheckZoom()
    {
        bool wants_zoomin = ActiveKeyBinds[ (int)KeyBind.Zoom_In ];
        bool wants_zoomout = ActiveKeyBinds[ (int)KeyBind.Zoom_Out ];
        if ( wants_zoomin || wants_zoomout )
        {
            this.targetZoom = Mat.Zero;
            this.targetZoomSpeed = Mat.Zero;
            this.isTargetZooming = false;

            FInt amount = GameSettings.KeyboardDirectZoomSpeed;
            if (GameSettings.ReverseZoomSpeed)
            {
                if ( !ActiveKeyBinds[ (int)KeyBind.FasterZoomSpeed ] ) amount *= 2;
            }
            else
            {
                if ( ActiveKeyBinds[ (int)KeyBind.FasterZoomSpeed ] ) amount *= 2;
            }
            // Below half zoom the step shrinks in proportion to zoom, so at 0.25 a step of 0.1
            // becomes 0.05; this keeps far-out zooming from jumping across whole levels per key
            // tick.
            if ( zoom < ( FInt.FromParts( 0, 500 ) ) ) amount *= ( this.zoom / ( FInt.FromParts( 0, 500 ) ) );
            accumulatedCheckZoomTicks += Instance.RealControlsDeltaTime;
            // Real time piles up until at least 0.032 seconds have passed, so a zoom step is
            // applied at most roughly thirty times a second however high the frame rate is.
            if ( accumulatedCheckZoomTicks < 0.032 )
                return; //Nothing yet to do, haven't accumulated enough
            // The step is scaled by the elapsed time that built up, so at 0.05 per second over
            // 0.04 seconds the applied amount is 0.002.
            amount = FInt.CreateFromDoubleNonSim( amount.ToDoubleNonSim() * accumulatedCheckZoomTicks );
            // When the scaled step rounds to zero or below in fixed point, the built-up time is
            // kept and not reset, so later frames can add up to a usable step.
            if ( amount.RawValue <= 0 )
                return; //nothing to do, too small
            accumulatedCheckZoomTicks = 0f;
            if ( wants_zoomin )
            {
                // The world point under the cursor is taken before the zoom changes, so the
                // viewport can be moved afterwards to keep that same point under the cursor.
                ZenmevelPoint originalCursorPoint = Instance.PointFromCursor( ZenmevelMouseInput.NonGUIInstance.ScreenPoint );
                FInt newZoom = this.Zoom + amount;
                SetZoomInner(newZoom);
                if (GameSettings.ZoomInHotkeysCenterOnCursor && !ActiveKeyBinds[ (int)KeyBind.Cancel ])
                {
                    ZenmevelPoint postZoomCursorPoint = Instance.PointFromCursor( ZenmevelMouseInput.NonGUIInstance.ScreenPoint );
                    // The shift is the gap between the world point under the cursor before and
                    // after zooming; adding it to the center pins the cursor's world point in
                    // place.
                    int newViewportCenterX = (this.viewportCenterX + ( originalCursorPoint.X - postZoomCursorPoint.X ));
                    int newViewportCenterY = (this.viewportCenterY + ( originalCursorPoint.Y - postZoomCursorPoint.Y ));
                    this.SetViewportCenter( newViewportCenterX, newViewportCenterY );
                }
            }
            else
            {
                SetZoomInner( this.Zoom - amount );
            }
        }
        else if ( isTargetZooming )
        {
            FInt targetZoomAmount = targetZoomSpeed;
            // The half-zoom damping also applies to targeted zooming, so animated zooms slow down
            // near the far end as well.
            if ( zoom < ( FInt.FromParts( 0, 500 ) ) ) targetZoomAmount *= ( this.zoom / ( FInt.FromParts( 0, 500 ) ) ) ;
            // Targeted zooming runs on full real delta time, while key zooming runs on the
            // controls delta time.
            accumulatedCheckZoomTicks += Instance.RealFullDeltaTime;
            if ( accumulatedCheckZoomTicks < 0.032 )
                return; //Nothing yet to do, haven't accumulated enough
            targetZoomAmount = FInt.CreateFromDoubleNonSim( targetZoomAmount.ToDoubleNonSim() * accumulatedCheckZoomTicks );
            if ( targetZoomAmount.RawValue <= 0 )
                return; //nothing to do, too small
            accumulatedCheckZoomTicks = 0f;
            if ( Zoom < targetZoom )
            {
                ZenmevelPoint originalCursorPoint = Instance.PointFromCursor( nonCenterZoomScreenPoint );
                FInt newZoom = this.Zoom + targetZoomAmount; //always additive for targeted zooming
                // The new value is clamped to the target, so a zoom in never passes the target
                // level.
                if ( newZoom >= targetZoom )
                    newZoom = targetZoom;
                SetZoomInner( newZoom );
                if ( newZoom >= targetZoom ) //if we just turned into the target level, clear us
                {
                    this.targetZoom = Mat.Zero;
                    this.targetZoomSpeed = Mat.Zero;
                    this.isTargetZooming = false;
                }
                // Cursor anchoring uses the screen point saved when the target zoom was set, not
                // the cursor's current position.
                if ( !this.isCenterZooming && !ActiveKeyBinds[ (int)KeyBind.Cancel ] ) //don't change it if we are intentionally zooming around the cursor
                {
                    ZenmevelPoint postZoomCursorPoint = Instance.PointFromCursor( nonCenterZoomScreenPoint );
                    int newViewportCenterX = (this.viewportCenterX + ( originalCursorPoint.X - postZoomCursorPoint.X ));
                    int newViewportCenterY = (this.viewportCenterY + ( originalCursorPoint.Y - postZoomCursorPoint.Y ));
                    this.SetViewportCenter( newViewportCenterX, newViewportCenterY );
                }
            }
            else //zooming out, center zoom always
            {
                SetZoomInner( this.Zoom - targetZoomAmount );
                // Zooming out always sets center zooming, so a later target zoom in does not move
                // the viewport unless SetZoomWithSpeed sets the flag again.
                this.isCenterZooming = true; //this is ugly, but, this keeps us from messing with the viewport in the Zoom In Direction at all
                if ( this.Zoom <= targetZoom ) //if we just turned into the target level, clear us
                {
                    // Stepping down may pass the target, so zoom is set to exactly the target
                    // before the target state is cleared.
                    SetZoomInner( targetZoom ); //make sure to leave it at exactly the target value, just in case
                    this.targetZoom = Mat.Zero;
                    this.targetZoomSpeed = Mat.Zero;
                    this.isTargetZooming = false;
                }
            }
        }
    }
    public bool GetIsFarZoom()
    {
        if ( Instance.GameSettings == null ) return false;
        return this.Zoom < Instance.GameSettings.ShowIconsAtLevel;
    }

    public void SetViewportCenter( int CenterX, int CenterY )
    {
        if ( viewportCenterX != CenterX || viewportCenterY != CenterY ) IsThereAnyReasonToDrawAFrameRightNow = true;
        this.viewportCenterX = CenterX;
        this.viewportCenterY = CenterY;
        RecalculateViewport();
    }
    public void GoToPlanet( int PlanetNumber, int X, int Y )
    {
        foreach ( Planet planet in Instance.planets )
        {
            if ( planet.IsObstacle )
                continue; //don't go to these
            if ( planet.PlanetNumber == PlanetNumber )
            {
                Instance.SetPlanet( planet, false, true );
                // A zero point means no explicit center was given, so SetPlanet's own positioning
                // is kept.
                if ( X != 0 || Y != 0 )
                    Instance.SetViewportCenter( X, Y );
                return;
            }
        }
    }

    public void RecalculateViewport()
    {
        //always recalculate the viewport dimensions from interior variables
        float zoomFloat = zoom.ToFloatNonSim();
        // Viewport size is the base size divided by zoom, so a 1920 wide base at zoom 0.5 covers
        // 3840 world units.
        this.viewportWidth = Mathf.RoundToInt( (float)viewportBaseWidth / zoomFloat );
        this.viewportHeight = Mathf.RoundToInt( (float)viewportBaseHeight / zoomFloat );

        // The rectangle is built from the center before any clamping, and viewportX/Y are taken
        // from it. Changes made to the center here only affect the next call.
        ZenmevelRectangle testRectangle = ZenmevelRectangle.Create( viewportCenterX - (viewportWidth / 2), viewportCenterY - (viewportHeight / 2), viewportWidth, viewportHeight );
        // The world is limited to plus or minus 20,000,000 on each axis; the center is pulled in
        // so the view stays inside that range.
        int Border = 20000000; //set a limit if possible
        //fit to room horizontal
        if ( testRectangle.Width > ( Border + Border ) )
            viewportCenterX = -Border + ( testRectangle.Width / 2 ); //if they are zoomed out so far that it runs off both sides of the map, just center it
        else
        {
            if ( testRectangle.Left < -Border )
                viewportCenterX = -Border + ( testRectangle.Width / 2 );
            if ( testRectangle.Right > Border )
                viewportCenterX = Border - ( testRectangle.Width / 2 );
        }

        //fit to room vertical
        if ( testRectangle.Height > ( Border + Border ) )
            viewportCenterY = -Border + ( testRectangle.Height / 2 ); //if they are zoomed out so far that it runs off both sides of the map, just center it
        else
        {
            if ( testRectangle.Top < -Border )
                viewportCenterY = -Border + ( testRectangle.Height / 2 );
            if ( testRectangle.Bottom > Border )
                viewportCenterY = Border - ( testRectangle.Height / 2 );
        }

        this.viewportX = testRectangle.X;
        this.viewportY = testRectangle.Y;
    }

    public void ApplyZoomTransform()
    {
        if ( Instance.ShowGalaxyView )
            return;
        // At zoom one or more, render scaling is switched off, so nothing gets drawn scaled up.
        // RenderScale is still updated every time.
        if ( this.zoom >= Mat.One )
            this.renderer.UseRenderScale = false;
        else
            this.renderer.UseRenderScale = true;
        renderer.RenderScale = this.zoom.ToFloatNonSim();
    }
    public void ApplyNoZoomTransform()
    {
        this.renderer.UseRenderScale = false;
        // RenderScale keeps tracking zoom even with scaling off, so switching back does not redraw
        // all textures again.
        renderer.RenderScale = this.zoom.ToFloatNonSim(); //But, make sure to leave it always enabled, so it doesn't gruesomely redraw all textures
    }

    public void InitializeDisplayVariablesFromDeviceDimensions()
    {
        // Zero sizes would make the divisions below fail, so nothing is done until the device
        // reports real sizes.
        if ( ActualWidth == 0 || ActualHeight == 0 )
            return;
        // The 1024-style base is MIN_WIDTH by 768; when the screen is exactly that size, each
        // scale is one with no fixed point division.
        if (ActualWidth != MIN_WIDTH || ActualHeight != 768)
        {
            this.WidthScale = MIN_WIDTH / (FInt)ActualWidth;
            this.WidthScaleF = MIN_WIDTH / (FInt)ActualWidth;
            this.HeightScaleF = 768 / (FInt)ActualHeight;
        }
        else
        {
            this.WidthScale = Mat.One;
            this.WidthScaleF = Mat.One;
            this.HeightScaleF = Mat.One;
        }
        // The galaxy scales leave LAYER_NORMAL pixels of width and 90 pixels of height out of the
        // usable area.
        this.WidthScaleFGalaxy = MIN_WIDTH / (FInt)( ActualWidth - LAYER_NORMAL );
        this.HeightScaleFGalaxy = 768 / (FInt)( ActualHeight - 90 );

        // This works out to LobbyPlayer's left edge rounded down, and LobbyOptions' top edge,
        // which is the space left for the lobby map.
        int testWidth = ActualWidth - Mathf.CeilToInt( ActualWidth - LobbyPlayer.Instance.Bounds.x );
        int testHeight = ActualHeight - Mathf.CeilToInt( ActualHeight - LobbyOptions.Instance.Bounds.y );
        // When a window is missing or off screen, the size falls back to the base size so the
        // scale stays positive.
        if ( testWidth <= 0 ) testWidth = MIN_WIDTH;
        if ( testHeight <= 0 ) testHeight = 768;
        WidthScaleFGalaxyLobby = MIN_WIDTH / (FInt)( testWidth );
        HeightScaleFGalaxyLobby = 768 / (FInt)( testHeight - 10 );
        SetViewportSize( ActualWidth, ActualHeight );
    }

    private void SetViewportSize( int Width, int Height )
    {
        this.viewportBaseHeight = Height;
        this.viewportBaseWidth = Width;
    }





    public void RunFrame()
    {
        this.IsRunningCycle = true;
        IsThereAnyReasonToDrawAFrameRightNow = true;

        //We want to know how much time actually elapsed between frames, so we keep track of how much time has passed
        //Between all calls, and if it has been some fractional part of a second, we accumulate it until it is a full second
        //an integer amount, and then re-add that as a call to IncrementRealSecondsElapsedDuringGame
        if ( RunFrame_LastDateTime < DateTime.Now )
        {
            RunFrame_AccumulatedSubSecondRealTime += ( DateTime.Now - RunFrame_LastDateTime );
            if ( RunFrame_AccumulatedSubSecondRealTime.TotalSeconds >= 1 )
            {
                //When accumulated, check to see if at least one full second has passed, if it has keep adding seconds until we
                //  are under 1 second again.
                //This way, we keep track of the partial seconds between frames
                int TotalToIncrement = (int)Math.Floor( RunFrame_AccumulatedSubSecondRealTime.TotalSeconds );
                Instance.NonSimRealSecondsElapsedDuringGame += TotalToIncrement;
                RunFrame_AccumulatedSubSecondRealTime -= TimeSpan.FromSeconds( TotalToIncrement );
            }
            RunFrame_LastDateTime = DateTime.Now;
        }


        if ( this.IsExportingUnitRelativeChart )
        {
            // Chart export runs 500 cycles in one frame, and only the first one is passed true.
            for ( int i = 0; i < 500; i++ )
                RunNextCycle( i == 0 );
        }
        else
            RunNextCycle( true );

        this.IsRunningCycle = false;
    }

    public void UpdateNonFixedAnimations()
    {
        // All animation stops while the loading window would be shown.
        if ( LoadingWindow.Instance.WouldBeShownIfNotBlocked )
            return;
        if ( !Instance.GameSettings.ReduceVisualStimulation )
            Circle.UpdateCircleRotationNonSim(); //always update the tween
        if ( !Instance.GameSettings.ReduceVisualStimulation )
            Flare.UpdateNonSim(); //always update the tween
        Starfield.UpdateNonSim();
        if ( !Instance.GameSettings.ReduceVisualStimulation )
            currentEnergyImage = energyImageCounter.Update();
        currentGatherPointImage = gatherPointCounter.Update();

        ResourceWindow.Instance.UpdateNonSim();

        //UI elements

        ForegroundObjectAnimator animator;
        if ( Instance != null && Instance.planets != null )
        {
            List<OtherObject> oot = null;
            for ( int p = 0; p < Instance.planets.Count; p++ )
            {
                Planet planet = Instance.planets[ p ];
                planet.UpdateNonSim();
                // Object animation and movement only advance while running, so pausing freezes
                // them but planets still update.
                if ( this.RunStatus == RunStatus.Running ) //tie to actual game time, or to game mode
                {
                    oot = planet.FgOtherMoving;
                    //otherObjects
                    for ( int i = 0; i < oot.Count; i++ )
                    {
                        OtherObject oth = oot[ i ];
                        //update the animator frame here, don't have each one do it separately
                        if ( oth.Animator != null && !oth.Animator.IsTypeBasedAnimator ) oth.Animator.UpdateNonSim();
                        if ( oth.TypeData.MovesNonSim ) oth.MoveNonSim();
                    }
                    oot = planet.FgOtherShotsExplosions;
                    OtherObject oo = null;
                    for ( int i = 0; i < oot.Count; i++ )
                    {
                        oo = oot[ i ];
                        //update the animator frame here, don't have each one do it separately
                        if ( oo.Animator != null && !oo.Animator.IsTypeBasedAnimator ) oo.Animator.UpdateNonSim();
                        if ( oo.TypeData.MovesNonSim ) oo.MoveNonSim();
                    }
                }
            }
        }
        //foreground-object-type processing
        for ( int i = 0; i < ForegroundObject.TypeAnimators.Length; i++ )
        {
            animator = ForegroundObject.TypeAnimators[ i ];
            if ( animator == null )
                continue;
            animator.UpdateNonSim();
        }
    }
}
