/*
 * Draws a planet's minimap centered on the screen and turns mouse input over it into camera moves
 * and move orders. Render runs each frame: it picks a planet, scales world coordinates by one
 * ratio into screen pixels, and draws range circles, resources, unit blips, wormholes, flares and
 * the camera rectangle. Unit blip positions are cached in three dictionaries that are rebuilt only
 * on some frames. CheckForMouseEvent reads DrewMiniMapLastFrame, which Render sets, and uses the
 * same ratio to convert a screen point back into world coordinates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class MiniMap
{
    /// <summary>
    /// Blip, arrow, flare and wormhole sprites, all loaded once in the constructor with clamped
    /// texture wrapping.
    /// </summary>
    private GameImage miniMapArrowImage = null;
    private GameImage miniMapBlipImage = null;
    private GameImage miniMapBlipMetalImage = null;
    private GameImage miniMapFlareImage = null;
    private GameImage miniMapFlareBorderImage = null;
    private GameImage miniMapWormholeImage = null;
    private GameImage miniMapWormholeActiveImage = null;
	/// <summary>
	/// Cached unit blips keyed by screen pixel, with the owning player number as value, or -1 for
	/// minor-faction units. Units that land on the same pixel collapse into one entry, and the last
	/// one written wins.
	/// </summary>
	private Dictionary<ZenmevelPoint, int> friendlyPoints;
	/// <summary>
	/// Cached metal harvester blips. They go here instead of friendlyPoints so they can use the
	/// metal sprite and draw on the resource layer.
	/// </summary>
	private Dictionary<ZenmevelPoint, ResourceData> friendlyResourcePoints;
	private Dictionary<ZenmevelPoint, int> enemyPoints;
	/// <summary>
	/// Rotation angle for the wormhole sprites, advanced once per Render call.
	/// </summary>
	private FInt WormholeRotation = Mat.Zero;
    public MiniMap()
    {
        this.miniMapBlipImage = Game.Instance.GetGameImage("MiniMapBlip", TextureWrapMode.Clamp);
        this.miniMapArrowImage = Game.Instance.GetGameImage("MiniMapArrow", TextureWrapMode.Clamp);
        this.miniMapBlipMetalImage = Game.Instance.GetGameImage("MiniMapBlipMetal", TextureWrapMode.Clamp);
        this.miniMapFlareImage = Game.Instance.GetGameImage("MiniMapFlare", TextureWrapMode.Clamp);
        this.miniMapFlareBorderImage = Game.Instance.GetGameImage("MiniMapFlareBorder", TextureWrapMode.Clamp);
        this.miniMapWormholeImage = Game.Instance.GetGameImage("MiniMapWormhole", TextureWrapMode.Clamp);
        this.miniMapWormholeActiveImage = Game.Instance.GetGameImage("MiniMapWormholeActive", TextureWrapMode.Clamp);
		this.friendlyPoints = new Dictionary<ZenmevelPoint, int>();
		this.friendlyResourcePoints = new Dictionary<ZenmevelPoint, ResourceData>();
		this.enemyPoints = new Dictionary<ZenmevelPoint, int>();
    }

    /// <summary>
    /// Button state from the previous call, kept so left-drag recenters only when the mouse moves
    /// and right-click sends only one order per press.
    /// </summary>
    private bool CheckForMouseEvent_LastWasLeftDown = false;
	private ZenmevelPoint CheckForMouseEvent_LastLeftDownPoint = ZenmevelPoint.Create(0,0);
	private bool CheckForMouseEvent_LastWasRightDown = false;

    /// <summary>
    /// Returns TRUE if a mouse event was captured by this object
    /// </summary>
    public bool CheckForMouseEvent()
	{
        // While the minimap is not being drawn, nothing is captured and all remembered press state
        // is dropped. The next press therefore counts as a fresh one.
        if ( !this.DrewMiniMapLastFrame ) {
            this.CheckForMouseEvent_LastWasLeftDown = false;
            if (!this.CheckForMouseEvent_LastWasLeftDown) this.CheckForMouseEvent_LastLeftDownPoint = ZenmevelPoint.Create(0,0);
            this.CheckForMouseEvent_LastWasRightDown = false;
            return false;
        }
        
        // This is the same world-to-screen ratio Render uses, so dividing by it undoes Render's
        // mapping.
        float ratio = GetMinimapScaleFromWorldCoordinatesToScreenCoordinates();
		ZenmevelPoint frameRadius = ZenmevelPoint.Create( Game.Instance.ActualWidth >> 1, Game.Instance.ActualHeight >> 1 );
        
        // The minimap's origin is the screen center. Subtracting half the screen size gives the
        // cursor offset from world origin, in screen pixels.
        ZenmevelPoint point = ZenmevelPoint.Create(ZenmevelMouseInput.NonGUIInstance.ScreenPoint.X - frameRadius.X, ZenmevelMouseInput.NonGUIInstance.ScreenPoint.Y - frameRadius.Y);

        //We now have a point that is relative to the minimap.  But we want our movement to be relative to the actual screen, so we now divide by the ratio to get that.
        if ( ratio != 0f )
        {
            // Example: on a 1920x1080 screen the ratio is 0.00675, so a cursor 100 px right of
            // center gives 100 / 0.00675 ≈ 14814 world units. The int cast truncates toward zero.
            point.X = (int)((float)point.X / ratio);
            point.Y = (int)((float)point.Y / ratio);
        }
        
        //left button is currently down
        if ( ZenmevelMouseInput.NonGUIInstance.LeftBeingHeldDown )
        {
            //if our last event WASN'T a left down, or if it was, but it was a DIFFERENT point, then send a mouse down command
            if ( !this.CheckForMouseEvent_LastWasLeftDown || this.CheckForMouseEvent_LastLeftDownPoint != ZenmevelMouseInput.NonGUIInstance.ScreenPoint )
                Game.Instance.SetViewportCenter(point.X, point.Y);
            // This runs on every tick the button is held, even when the viewport was not moved, so
            // the comparison above always sees the latest cursor position.
            this.CheckForMouseEvent_LastWasLeftDown = true;
            this.CheckForMouseEvent_LastLeftDownPoint = ZenmevelMouseInput.NonGUIInstance.ScreenPoint;
            // Right-button state is recorded too, so releasing left while still holding right does
            // not fire a new move command.
            this.CheckForMouseEvent_LastWasRightDown = ZenmevelMouseInput.NonGUIInstance.RightBeingHeldDown;
            return true;
        }
        else if ( ZenmevelMouseInput.NonGUIInstance.RightBeingHeldDown ) //right button is currently down
        {
            //if this is the first tick it's been down, then we want to send a command map click
            if ( !this.CheckForMouseEvent_LastWasRightDown )
                Game.Instance.SendMoveCommand( point, null );
            
            // A held right button returns true every tick but sends only the first order.
            // Releasing it, or any path that resets this flag, arms the next one.
            this.CheckForMouseEvent_LastWasRightDown = true;

            this.CheckForMouseEvent_LastWasLeftDown = ZenmevelMouseInput.NonGUIInstance.LeftBeingHeldDown;
            // Left is not down on this path, so the stored left point is reset and the next left
            // press recenters the view.
            if ( !this.CheckForMouseEvent_LastWasLeftDown ) this.CheckForMouseEvent_LastLeftDownPoint = ZenmevelPoint.Create(0,0);
            
            return true;
        }

        //if we got this far, then neither mouse button was down
        this.CheckForMouseEvent_LastWasLeftDown = false;
        // The test always passes here, because the flag was just cleared.
        if ( !this.CheckForMouseEvent_LastWasLeftDown ) this.CheckForMouseEvent_LastLeftDownPoint = ZenmevelPoint.Create(0,0);
        this.CheckForMouseEvent_LastWasRightDown = false;
        return false;
	}
    
	/// <summary>
	/// A cached harvester blip: the owning player for its color and the sprite to draw.
	/// </summary>
	private struct ResourceData
	{
		public int PlayerNumber;
		public GameImage Image;
	}
	/// <summary>
	/// Planet whose units filled the cache. It is cleared on a rebuild request and set again when
	/// the rebuild runs.
	/// </summary>
	private Planet LastRenderedPlanet = null;
	/// <summary>
	/// Render calls since the cache was last rebuilt.
	/// </summary>
	private int NumberCalculationsSkipped = 0;
	private MiniMapDisplayMode lastMiniMapDisplayMode = MiniMapDisplayMode.Normal;
    /// <summary>
    /// Planet shown in place of the current one. It stays only while the ShowHoveredPlanetOnMinimap
    /// key bind is active.
    /// </summary>
    public Planet OverridePlanet = null;
    /// <summary>
    /// Set by Render once it has a planet to draw, and read by CheckForMouseEvent.
    /// </summary>
    public bool DrewMiniMapLastFrame = false;
    /// <summary>
    /// Draws one frame of the minimap. Order matters: the cache is invalidated first, then refilled
    /// if empty, then drawn layer by layer. The view rectangle is drawn either before or after the
    /// blips, depending on a setting.
    /// </summary>
    public void Render( UnityRenderer R )
    {
        if ( this.OverridePlanet != null && !Game.Instance.ActiveKeyBinds[(int)KeyBind.ShowHoveredPlanetOnMinimap] ) this.OverridePlanet = null;
        // With no override, the galaxy view shows no minimap. Otherwise the minimap shows the
        // local current planet.
        Planet planet = this.OverridePlanet != null ? this.OverridePlanet : (Game.Instance.ShowGalaxyView ? null : Game.Instance.LocalCurrentPlanetNonSim);
        if ( planet == null ) return;
        this.DrewMiniMapLastFrame = true;
        
        Game.Instance.ApplyNoZoomTransform();

        //draw a line in the center, just because
		R.DrawLineVertical( Game.Instance.ViewportBaseWidth / 2, 0, Game.Instance.ViewportBaseWidth, Game.Instance.ViewportBaseWidth, ColorMath.FromARGB( 220, 20, 20, 20), DrawIn.ScreenUnits, DrawLayer.MinimapUnsorted );

        // The effective display mode filters which kinds of objects are drawn.
        MiniMapDisplayMode mode = Game.Instance.MiniMapDisplayEffective;
        
        // The cache is dropped when the planet or display mode changes, or when more than
        // CyclesPerSecond Render calls have passed. With 30, the 31st call after a build clears it
        // and triggers a rebuild in the same frame. An empty cache skips this check and is rebuilt
        // every frame.
        if ( this.enemyPoints.Count != 0 || this.friendlyPoints.Count != 0 || this.friendlyResourcePoints.Count != 0 ) 
		{
			this.NumberCalculationsSkipped++;
			if ( this.LastRenderedPlanet != planet || this.NumberCalculationsSkipped > Game.Instance.Options.Performance.CyclesPerSecond || mode != this.lastMiniMapDisplayMode ) 
			{
				this.LastRenderedPlanet = null;
				this.NumberCalculationsSkipped = 0;
				this.enemyPoints.Clear ();
				this.friendlyPoints.Clear ();
				this.friendlyResourcePoints.Clear ();
			}
		}
		this.lastMiniMapDisplayMode = mode;
		// The angle wraps back to zero once it passes 2π, so it stays within one turn.
		this.WormholeRotation += FInt.FromParts( 0, 30 );
		if ( this.WormholeRotation > Mat.TwoPIF ) this.WormholeRotation = Mat.Zero;

		// frameRadius is the screen center, which is where world origin is drawn.
		float ratio = GetMinimapScaleFromWorldCoordinatesToScreenCoordinates ();
		ZenmevelPoint frameRadius = ZenmevelPoint.Create( Game.Instance.ActualWidth >> 1, Game.Instance.ActualHeight >> 1 );
		
		//range lines at the max range of a range houser individually, and the max range of an ORB, both in their greatest (FoWType.Unlimited) ranges
		
		//individual range houser
		float rangeOne = ( 80000 ) * ratio;
		// The filled circle sprite is scaled by its target radius over 512. At a ratio of 0.00675,
		// 80000 world units map to 540 px, so the scale is about 1.05.
		float rangeOneImageRatio = rangeOne / 512f;

		//ORB range
		float rangeTwo = (60000) * ratio;
		// At the same ratio, 60000 world units map to 405 px, so the scale is about 0.79.
		float rangeTwoImageRatio = rangeTwo / 512f;

		R.DrawImageScaled( Circle.RangeImageFilled, (float)frameRadius.X, (float)frameRadius.Y, ColorMath.Gray, ShaderType.Normal, 0f, rangeOneImageRatio, DrawFrom.CenterScreen, DrawLayer.MinimapUnsorted );
		R.DrawImageScaled( Circle.RangeImageFilled, (float)frameRadius.X, (float)frameRadius.Y, ColorMath.Gray, ShaderType.Normal, 0f, rangeTwoImageRatio, DrawFrom.CenterScreen, DrawLayer.MinimapUnsorted );

		List<ForegroundObject>[] units = planet.AllUnitLists;
		List<Flare> flares = planet.Flares;

		int localPlayerNumber = Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor );


		foreach (Flare flare in flares)
		{
			// Flares are placed only once, while their bounds still have zero width. Flares past X
			// 60000 or from another team are skipped, and the same filter is repeated in the flare
			// drawing loop.
			if (flare.MiniMapBounds.Width > 0 || flare.LocationCenter.X > 60000 || !Player.AreSameTeam(flare.FromPlayer, localPlayerNumber)) continue;

			ZenmevelPoint point = ZenmevelPoint.Create( (int)((float)flare.LocationCenter.X * ratio) + frameRadius.X, (int)((float)flare.LocationCenter.Y * ratio) + frameRadius.Y );
			// An 8x8 box centered on the flare's pixel. The flare drawing code later offsets from
			// its corner.
			flare.MiniMapBounds = ZenmevelRectangle.Create( point.X - 4, point.Y - 4, 8, 8 );
		}
        // Team rollup 0 supplies the allied scout and non-blind unit lists used below.
        PlanetUnitRollup rollup = planet.TeamUnits[0];
		//Ship rendering on minimap
		bool canViewEnemyUnitsOnMinimap = (!(Game.Instance.Options.FowType == FogOfWarType.Extra && !Player.AreSameTeam(planet.ControllingPlayer, localPlayerNumber)) || rollup.HumanAlliedScouts.Count > 0);
		
		if (canViewEnemyUnitsOnMinimap && Game.Instance.Options.FowType != FogOfWarType.Off)
			canViewEnemyUnitsOnMinimap = rollup.HumanAlliedNonBlind.Count > 0;
		
        // The unit cache is refilled only when all three dictionaries are empty, which happens
        // right after an invalidation or when the last scan stored nothing.
        if ( this.enemyPoints.Count == 0 && this.friendlyPoints.Count == 0 && this.friendlyResourcePoints.Count == 0 )
		{
			this.LastRenderedPlanet = planet;
			this.friendlyPoints.Clear ();
			this.friendlyResourcePoints.Clear ();
			this.enemyPoints.Clear ();
			Dictionary<ZenmevelPoint, int> targetPoints;
			bool isResource = false;
			
			foreach ( List<ForegroundObject> list in units )
            {
                foreach ( ForegroundObject fg in list )
				{
					// Removed or dead units get no blip.
					if ( fg.ToBeRemoved || fg.Health <= 0 ) continue;
					
					isResource = false;
                    if ( Player.AreSameTeam(fg.UnitData.PlayerNumber, localPlayerNumber) ) //friendly
					{
						// The EnemyShips mode hides every friendly unit.
						if ( mode == MiniMapDisplayMode.EnemyShips ) continue;
						
						switch ( fg.UnitData.Immutable.Type)
						{
							case ForegroundObjectType.MetalHarvester:
							case ForegroundObjectType.MetalHarvesterII:
							case ForegroundObjectType.MetalHarvesterIII:
								// Harvesters point at friendlyPoints, but isResource sends them to
								// friendlyResourcePoints below.
								targetPoints = this.friendlyPoints;
								isResource = true;
								break;
							default:
								if ( mode == MiniMapDisplayMode.ResourcesAndWormholes ) continue;
								targetPoints = this.friendlyPoints;
								break;
						}
						// MilitaryShips mode keeps only units with nonzero attack power. Because
						// of this check, unarmed harvesters are hidden in that mode too.
						if (mode == MiniMapDisplayMode.MilitaryShips && fg.UnitData.AttackPower == 0) continue;
					}
					else //enemy
					{
						// Enemy units need full visibility, no full cloak, and the minimap
						// visibility rule above. Harvesters are still listed in
						// ResourcesAndWormholes mode.
						if (Game.Instance.currentVisNonSim != FoWVisibilityType.Visible) continue;
						if (fg.CloakingLevel == CloakingLevel.Full) continue;
						if (!canViewEnemyUnitsOnMinimap) continue;
                        
						switch (fg.UnitData.Immutable.Type)
						{
						case ForegroundObjectType.MetalHarvester:
						case ForegroundObjectType.MetalHarvesterII:
						case ForegroundObjectType.MetalHarvesterIII:
							break;
							
						default:
							if (mode == MiniMapDisplayMode.ResourcesAndWormholes) continue;
							break;
						}

						if (mode == MiniMapDisplayMode.MilitaryShips && fg.UnitData.AttackPower == 0) continue;
						targetPoints = this.enemyPoints;
					}
					
					// World to screen: scale by the ratio, cast to int, then add the screen
					// center.
					ZenmevelPoint point = ZenmevelPoint.Create( (int)((float)fg.LocationCenter.X * ratio) + frameRadius.X, (int)((float)fg.LocationCenter.Y * ratio) + frameRadius.Y );
					if ( isResource )
					{
						ResourceData data = new ResourceData();
						data.PlayerNumber = fg.UnitData.PlayerNumber;
						data.Image = this.miniMapBlipMetalImage;
						this.friendlyResourcePoints[ point ] = data;
					}
					else
					{
						// Minor-faction units are stored as -1, which the drawing loops render in
						// white instead of a player color.
						if ( fg.ActionStatus == ActionStatus.MinorFaction ) targetPoints[ point ] = -1;
						else targetPoints[ point ] = fg.UnitData.PlayerNumber;
					}
				}
			}
		}

		ZenmevelPoint viewPoint = ZenmevelPoint.Create( (int)((float)Game.Instance.ViewportCenterX * ratio) + frameRadius.X, (int)((float)Game.Instance.ViewportCenterY * ratio) + frameRadius.Y );
		// The rectangle's half-size is half the viewport scaled to screen pixels. A 4000-unit-wide
		// viewport gives 2000 × 0.00675 = 13.5, which Math.Round turns into 14 (ties go to even),
		// so the rectangle is 28 px wide.
		int width = (int)System.Math.Round( ((double)Game.Instance.ViewportWidth / 2.0) * (double)ratio );
		int height = (int)System.Math.Round( ((double)Game.Instance.ViewportHeight / 2.0) * (double)ratio );
		ZenmevelRectangle viewRect = ZenmevelRectangle.Create( viewPoint.X - width, viewPoint.Y - height, width + width, height + height );

        //draw the "viewing area" for the expected people
        if ( !Game.Instance.GameSettings.ShowMinimapBoxOnTopOfShipBlips && planet == Game.Instance.LocalCurrentPlanetNonSim )
			this.DrawViewRect( R, viewRect );
        
        // Resource objects are drawn only when enemy units could be seen, and only when visibility
        // is not limited to wormholes.
        if ( canViewEnemyUnitsOnMinimap )
        {
            //--> RESOURCES
            switch ( mode )
			{
				case MiniMapDisplayMode.MilitaryShips:
				case MiniMapDisplayMode.EnemyShips:
					break; //skip this then
				default:
					if ( Game.Instance.currentVisNonSim != FoWVisibilityType.WormholesOnly )
					{
						foreach ( OtherObject otherObj in planet.FgResources )
						{
							if ( !otherObj.TypeData.IsResource ) continue;
							ZenmevelPoint point = ZenmevelPoint.Create( (int)((float)otherObj.LocationCenter.X * ratio) + frameRadius.X, (int)((float)otherObj.LocationCenter.Y * ratio) + frameRadius.Y );
							// Energy capsules use the metal sprite, and every other resource uses
							// the plain blip. Both are drawn centered by offsetting 4 px.
							if ( otherObj.TypeData.Type == ForegroundObjectType.EnergyCapsule )
								R.DrawImage( this.miniMapBlipMetalImage, point.X - 4, point.Y - 4, DrawFrom.UpperLeftScreen, DrawLayer.MinimapResources );
							else
								R.DrawImage( this.miniMapBlipImage, point.X - 4, point.Y - 4, DrawFrom.UpperLeftScreen, DrawLayer.MinimapResources );
						}
					}
					break;
			}
        }

		// Cached harvester blips are hidden in the two ship-only modes. Other units and friendly
		// blips below are drawn in every mode, because the cache was already filtered.
		switch ( mode )
		{
			case MiniMapDisplayMode.MilitaryShips:
			case MiniMapDisplayMode.EnemyShips:
				break; //skip this then
			default:
				foreach ( KeyValuePair<ZenmevelPoint, ResourceData> kv in this.friendlyResourcePoints )
				{
					R.DrawImage( kv.Value.Image, kv.Key.X - 4, kv.Key.Y - 4, kv.Value.PlayerNumber < 0 ? ColorMath.White : Game.Instance.players[ kv.Value.PlayerNumber ].Color, ShaderType.Normal, 0f, DrawFrom.UpperLeftScreen, DrawLayer.MinimapResources2 );
				}
				break;
		}
		
		
		foreach ( KeyValuePair<ZenmevelPoint, int> kv in this.friendlyPoints )
		{
			R.DrawImage( this.miniMapBlipImage, kv.Key.X - 4, kv.Key.Y - 4, kv.Value < 0 ? ColorMath.White : Game.Instance.players[ kv.Value ].Color, ShaderType.Normal, 0f, DrawFrom.UpperLeftScreen, DrawLayer.MinimapFriendly );
		}

		if ( canViewEnemyUnitsOnMinimap )
		{
			foreach ( KeyValuePair<ZenmevelPoint, int> kv in this.enemyPoints )
			{
				R.DrawImage( this.miniMapBlipImage, kv.Key.X - 4, kv.Key.Y - 4, kv.Value < 0 ? ColorMath.White : Game.Instance.players[ kv.Value ].Color, ShaderType.Normal, 0f, DrawFrom.UpperLeftScreen, DrawLayer.MinimapEnemies );
			}
		}

		switch ( mode )
		{
			case MiniMapDisplayMode.MilitaryShips:
			case MiniMapDisplayMode.EnemyShips:
				break; //skip this then
			default:
			//--> WORMHOLES
			foreach ( OtherObject otherObj in planet.FgWormholes )
			{
				ZenmevelPoint point = ZenmevelPoint.Create( (int)((float)otherObj.LocationCenter.X * ratio) + frameRadius.X, (int)((float)otherObj.LocationCenter.Y * ratio) + frameRadius.Y );
				// The active sprite needs an active wormhole, Circle.UseAltColorForBuilding, and
				// enemy visibility. Otherwise the plain sprite shows when visible, when there is
				// no endpoint (drawn white), or when the endpoint's controller is on the local
				// team, tinted with that controller's color.
				if ( otherObj.MobileData.WormholeData.IsWormholeActive && Circle.UseAltColorForBuilding &&canViewEnemyUnitsOnMinimap)
				{
					R.DrawImage( this.miniMapWormholeActiveImage, point.X - 8, point.Y - 8, ColorMath.White, ShaderType.Normal, WormholeRotation.ToFloatNonSim(), DrawFrom.UpperLeftScreen, DrawLayer.MinimapWormholes );
				}
				else if ( canViewEnemyUnitsOnMinimap || otherObj.MobileData.WormholeData.WormholeEndpoint == null || Player.AreSameTeam(otherObj.MobileData.WormholeData.WormholeEndpoint.ControllingPlayer, localPlayerNumber) )
				{
					R.DrawImage( this.miniMapWormholeImage, point.X - 8, point.Y - 8, otherObj.MobileData.WormholeData.WormholeEndpoint == null ? ColorMath.White : otherObj.MobileData.WormholeData.WormholeEndpoint.ControllingPlayerColor, ShaderType.Normal, WormholeRotation.ToFloatNonSim(), DrawFrom.UpperLeftScreen, DrawLayer.MinimapWormholes );
				}
			}
			// AI wormholes are drawn only when enemy units could be seen, in a color from
			// GetPlayerColor, with the minor-faction flag passed in.
			foreach ( ForegroundObject fg in planet.FgAIWormholes )
			{
				if (!canViewEnemyUnitsOnMinimap) continue;
				ZenmevelPoint point = ZenmevelPoint.Create( (int)((float)fg.LocationCenter.X * ratio) + frameRadius.X, (int)((float)fg.LocationCenter.Y * ratio) + frameRadius.Y );
				{
					R.DrawImage( this.miniMapWormholeActiveImage, point.X - 8, point.Y - 8, fg.UnitData.GetPlayerColor(fg.ActionStatus == ActionStatus.MinorFaction), ShaderType.Normal, WormholeRotation.ToFloatNonSim(), DrawFrom.UpperLeftScreen, DrawLayer.MinimapWormholes );
				}
			}
			break;
		}

        //--> FLARES DRAW
		if (Circle.UseAltColorForBuilding)
		{
				// The border is drawn 4 px up and left of the flare sprite, at the point's -8
				// offset. The center is drawn at the bounds corner, point -4. Both spin by the
				// same rotation.
				foreach ( Flare flare in flares )
				{
					if (flare.LocationCenter.X > 60000 || !Player.AreSameTeam(flare.FromPlayer, localPlayerNumber)) continue;

                    //Borders drawn black
					R.DrawImage( this.miniMapFlareBorderImage, flare.MiniMapBounds.X - 4, flare.MiniMapBounds.Y - 4, ColorMath.A140White, ShaderType.Normal, Circle.RotationDegreesFloatNonSim, DrawFrom.UpperLeftScreen, DrawLayer.MinimapFlares );
                    //Center colored
					R.DrawImage( this.miniMapFlareImage, flare.MiniMapBounds.X, flare.MiniMapBounds.Y, flare.FlareColor, ShaderType.Normal, Circle.RotationDegreesFloatNonSim, DrawFrom.UpperLeftScreen, DrawLayer.MinimapFlares );
				}
		}

        if ( Game.Instance.GameSettings.ShowMinimapBoxOnTopOfShipBlips && planet == Game.Instance.LocalCurrentPlanetNonSim )
			this.DrawViewRect( R, viewRect );

	}
	
	/// <summary>
	/// Maps 80000 world units to half the smaller screen dimension. For 1920x1080, 540 / 80000 =
	/// 0.00675. The result is zero only when that half is zero, and CheckForMouseEvent guards its
	/// division against that.
	/// </summary>
	private static float GetMinimapScaleFromWorldCoordinatesToScreenCoordinates()
	{
		float ratio;

		int constrainingDimension = Game.Instance.ActualHeight;
		if ( constrainingDimension > Game.Instance.ActualWidth ) constrainingDimension = Game.Instance.ActualWidth;
		int radius = constrainingDimension >> 1;

		ratio = (float)radius / (float)80000;

		return ratio;
	}

    /// <summary>
    /// Converts a screen-space drag from BaseScreenPoint into a camera pan. A 27 px move at ratio
    /// 0.00675 shifts the view by 4000 world units. Nothing here guards against a zero ratio.
    /// </summary>
    public void SimulateMinimapClickFromScreenClick(ZenmevelPoint CurrentScreenPoint, ZenmevelPoint BaseScreenPoint)
    {
        double deltaX = (double)CurrentScreenPoint.X - (double)BaseScreenPoint.X;
        double deltaY = (double)CurrentScreenPoint.Y - (double)BaseScreenPoint.Y;
        double r = (double)GetMinimapScaleFromWorldCoordinatesToScreenCoordinates();

        double newDeltaX = deltaX / r;
        double newDeltaY = deltaY / r;
        int newX = Game.Instance.ViewportCenterX + (int)newDeltaX;
        int newY = Game.Instance.ViewportCenterY + (int)newDeltaY;
        Game.Instance.SetViewportCenter(newX, newY);
    }
	
	private void DrawViewRect( UnityRenderer R, ZenmevelRectangle viewRect )
	{
		ZenmevelPoint center = ZenmevelPoint.Create( Game.Instance.ActualWidth >> 1, Game.Instance.ActualHeight >> 1 );

		int constrainingDimension = Game.Instance.ActualHeight;
		if ( constrainingDimension > Game.Instance.ActualWidth ) constrainingDimension = Game.Instance.ActualWidth;
		int radius = constrainingDimension >> 1;

		// The rectangle center is in minimap pixels, relative to the screen center.
		ZenmevelPoint viewRectCenter = ZenmevelPoint.Create( viewRect.Left + viewRect.Width / 2, viewRect.Top + viewRect.Height / 2 );
		
		//if it would be off-screen, then we draw the arrow at least
		if ( System.Math.Abs( viewRectCenter.X - center.X ) > radius || System.Math.Abs( viewRectCenter.Y - center.Y ) > radius )
		{
			//draw the arrow
			
			FInt radians = Mat.AngleBetweenPointsRadians( center, viewRectCenter );
            ZenmevelPoint offset = ZenmevelPoint.Create( center.X, center.Y );
			// The arrow sits on the minimap edge along the direction from center to the camera. It
			// is offset 8 px so the sprite is centered there, and rotated by the same angle in
			// degrees.
			offset.Y += (radius * Mat.Sin(radians)).IntValue;
			offset.X += (radius * Mat.Cos(radians)).IntValue;

			R.DrawImage( this.miniMapArrowImage, offset.X - 8, offset.Y - 8, Circle.UseAltColorForBuilding ? ColorMath.Gray : ColorMath.White, ShaderType.Normal, radians.ToFloatNonSimRadiansToDegrees(), DrawFrom.UpperLeftScreen, DrawLayer.MinimapFlares );
		}
		else //draw the line
		{
			// The outline uses four 0.5-width lines. Both horizontal lines start one pixel left of
			// Left so the top and bottom corners are covered.
			R.DrawLineHorizontal( viewRect.Left - 1, viewRect.Right, viewRect.Top, 0.5f, ColorMath.A140Gray, DrawIn.ScreenUnits, DrawLayer.MinimapViewRect );
			R.DrawLineHorizontal( viewRect.Left - 1, viewRect.Right, viewRect.Bottom, 0.5f, ColorMath.A140Gray, DrawIn.ScreenUnits, DrawLayer.MinimapViewRect );
			R.DrawLineVertical( viewRect.Left, viewRect.Top, viewRect.Bottom, 0.5f, ColorMath.A140Gray, DrawIn.ScreenUnits, DrawLayer.MinimapViewRect );
			R.DrawLineVertical( viewRect.Right, viewRect.Top, viewRect.Bottom, 0.5f, ColorMath.A140Gray, DrawIn.ScreenUnits, DrawLayer.MinimapViewRect );
		}
	}
}
