using Zenmevel.Universal;
using System;
using UnityEngine;

/// <summary>
/// A marker a player drops on a planet (or, with X beyond 60000, on the galaxy map) for the
/// team to see. It counts down one per turn and is removed when TurnsRemaining drops below 0.
/// </summary>
public class Flare
{
    public static GameImage[] flareImages = new GameImage[4];
    public static GameImage flareImageTiny = null;
    private static int animationIndex = 0;

    public readonly int FromPlayer;
    public int TurnsRemaining;
    public readonly ZenmevelPoint LocationCenter;
    public readonly Planet CurrentPlanet;
    public ZenmevelRectangle MiniMapBounds;

    public Flare( int FromPlayer, int TurnsRemaining, ZenmevelPoint LocationCenter, Planet CurrentPlanet )
    {
        this.FromPlayer = FromPlayer;
        this.TurnsRemaining = TurnsRemaining;
        this.LocationCenter = LocationCenter;
        this.CurrentPlanet = CurrentPlanet;
    }

    public Color FlareColor
    {
        get { return Game.Instance.players[FromPlayer].Color; }
    }

    /// <summary>
    /// Loads the images on first use and steps the shared animation once per frame.
    /// </summary>
    public static void UpdateNonSim()
    {
        if ( flareImageTiny == null )
        {
            for ( int i = 0; i < flareImages.Length; i++ )
                flareImages[i] = Game.Instance.GetGameImage( "Flare/Flare" + ( i + 1 ), TextureWrapMode.Clamp );
            flareImageTiny = Game.Instance.GetGameImage( "Flare/FlareTiny", TextureWrapMode.Clamp );
        }
        animationIndex = ( animationIndex + 1 ) % flareImages.Length;
    }

    public void Render( UnityRenderer R )
    {
        if ( LocationCenter.X > 60000 || flareImages[animationIndex] == null )
            return;
        ZenmevelPoint point = Game.Instance.PointToCursor( LocationCenter.X, LocationCenter.Y );
        R.DrawImage( flareImages[animationIndex], point.X, point.Y, FlareColor, ShaderType.Normal, 0f, DrawFrom.CenterScreen, DrawLayer.Flares );
    }

    public void RenderGalaxy( UnityRenderer R )
    {
        if ( flareImageTiny == null )
            return;
        ZenmevelPoint point = CurrentPlanet.DisplayOnly_EffectiveGalaxyLocationCenter;
        R.DrawImage( flareImageTiny, point.X, point.Y, FlareColor, ShaderType.Normal, 0f, DrawFrom.CenterScreen, DrawLayer.GalaxyViewPlanetCirclesBySeries );
    }

    /// <summary>
    /// Saved in the planet's state string, where '|' and ':' are separators.
    /// </summary>
    public string CreateStateString()
    {
        return FromPlayer + "," + TurnsRemaining + "," + LocationCenter.X + "," + LocationCenter.Y;
    }

    public static Flare ReadFromStateString( string Value, Planet Planet )
    {
        string[] parts = Value.Split( ',' );
        return new Flare( Convert.ToInt32( parts[0] ), Convert.ToInt32( parts[1] ),
            ZenmevelPoint.Create( Convert.ToInt32( parts[2] ), Convert.ToInt32( parts[3] ) ), Planet );
    }
}
