using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Planet
{
    private static GameImage galaxyViewCircleImage = null;

    /// <summary>
    /// Units here of any owner, cold storage included.
    /// </summary>
    private IEnumerable<ForegroundObject> AllUnitsHere()
    {
        foreach ( ForegroundObject unit in FgPlayerUnits )
            yield return unit;
        if ( FgColdStorageUnits != null )
            foreach ( ForegroundObject unit in FgColdStorageUnits )
                yield return unit;
    }

    public int GetCountOfType( ForegroundObjectType Type )
    {
        int count = 0;
        foreach ( ForegroundObject unit in AllUnitsHere() )
            if ( unit.UnitData.Immutable.Type == Type )
                count++;
        return count;
    }

    /// <summary>
    /// As GetCountOfShipTypes, for one unit type: owners are filtered relative to the player the UI
    /// shows, and a non-negative second leaves out enemies that move or were made after it.
    /// </summary>
    public int GetCountOfType( bool IncludeAIShips, bool IncludeMyShips, bool IncludeAllyShips, int doNotShowEnemiesIfMobileOrCreatedAfterSecond, ForegroundObjectType Type )
    {
        int playerNumber = Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor );
        int count = 0;
        foreach ( ForegroundObject unit in AllUnitsHere() )
        {
            if ( unit.UnitData.Immutable.Type != Type )
                continue;
            bool mine = unit.UnitData.PlayerNumber == playerNumber;
            bool enemy = !unit.GetIsOnPlayersTeam( playerNumber );
            if ( ( mine && !IncludeMyShips ) || ( !mine && !enemy && !IncludeAllyShips ) || ( enemy && !IncludeAIShips ) )
                continue;
            if ( doNotShowEnemiesIfMobileOrCreatedAfterSecond >= 0 && enemy &&
                 ( unit.UnitData.Immutable.BaseMoveSpeed > 0 || unit.ExistedSinceGameSecond > doNotShowEnemiesIfMobileOrCreatedAfterSecond ) )
                continue;
            count++;
        }
        return count;
    }

    /// <summary>
    /// Units of the ship types, whoever owns them.
    /// </summary>
    public int GetCountOfShipTypes( params ShipType[] ShipTypes )
    {
        return GetCountOfShipTypes( true, true, true, false, -1, ShipTypes );
    }

    public int GetCountOfTypes( params ForegroundObjectType[] Types )
    {
        return GetCountOfTypes( (IList<ForegroundObjectType>)Types );
    }

    public int GetCountOfTypes( IList<ForegroundObjectType> Types )
    {
        int count = 0;
        foreach ( ForegroundObject unit in AllUnitsHere() )
            if ( Types.Contains( unit.UnitData.Immutable.Type ) )
                count++;
        return count;
    }

    public bool HasAnyOfType( ForegroundObjectType Type )
    {
        return GetFirstShipOfType( Type ) != null;
    }

    public ForegroundObject GetFirstShipOfType( ForegroundObjectType Type )
    {
        foreach ( ForegroundObject unit in AllUnitsHere() )
            if ( unit.UnitData.Immutable.Type == Type )
                return unit;
        return null;
    }

    public void AddMatchingShipsToList( List<ForegroundObject> List, Predicate<ForegroundObject> Matches )
    {
        foreach ( ForegroundObject unit in AllUnitsHere() )
            if ( Matches( unit ) )
                List.Add( unit );
    }

    public bool GetHasAnyShipsMatching( Predicate<ForegroundObject> Matches )
    {
        foreach ( ForegroundObject unit in AllUnitsHere() )
            if ( Matches( unit ) )
                return true;
        return false;
    }

    public bool HasAnyOfTypeWithinDistanceOfPoint( ForegroundObjectType Type, int Distance, ZenmevelPoint Point )
    {
        foreach ( ForegroundObject unit in FgPlayerUnits )
            if ( unit.UnitData.Immutable.Type == Type && !unit.ToBeRemoved && Mat.ApproxDistanceBetweenPointsFast( unit.LocationCenter, Point, Distance ) <= Distance )
                return true;
        return false;
    }

    /// <summary>
    /// A nuclear destruction of the planet: its ships and command station go too, except units
    /// that avoid such destruction.
    /// </summary>
    public void DestroyPlanet( bool DestroyPlanetItself, bool DoNuclearExplosion )
    {
        DestroyPlanet( DestroyPlanetItself, DoNuclearExplosion, true, false, true );
    }

    /// <summary>
    /// Whether a structure (a unit that cannot move), a wormhole or a resource spot lies within
    /// Distance of the point.
    /// </summary>
    public bool HasAnyOfCollidableWithinDistanceOfPoint( int Distance, ZenmevelPoint Point )
    {
        foreach ( ForegroundObject unit in FgPlayerUnits )
            if ( !unit.ToBeRemoved && unit.UnitData.Immutable.BaseMoveSpeed <= 0 && Mat.ApproxDistanceBetweenPointsFast( unit.LocationCenter, Point, Distance ) <= Distance )
                return true;
        foreach ( OtherObject other in FgWormholes )
            if ( Mat.ApproxDistanceBetweenPointsFast( other.LocationCenter, Point, Distance ) <= Distance )
                return true;
        foreach ( OtherObject other in FgResources )
            if ( Mat.ApproxDistanceBetweenPointsFast( other.LocationCenter, Point, Distance ) <= Distance )
                return true;
        return false;
    }

    /// <summary>
    /// Places the planet on the galaxy map for this frame: the alternate layout the local player
    /// views if any, else the map position scaled to the map area (the lobby's when in the lobby).
    /// </summary>
    public void UpdateNonSim()
    {
        int layout = Game.Instance.IndexOfAlternateGalaxyLayoutViewInUseByLocalPlayer;
        if ( !Game.Instance.InLobby && layout >= 0 && layout < DisplayOnly_MAX_ALTERNATE_GALAXY_LAYOUTS )
        {
            DisplayOnly_EffectiveGalaxyLocationCenter = DisplayOnly_AlternateGalaxyLayoutLocationCenters[layout];
            return;
        }
        FInt widthScale = Game.Instance.InLobby ? Game.Instance.WidthScaleFGalaxyLobby : Game.Instance.WidthScaleFGalaxy;
        FInt heightScale = Game.Instance.InLobby ? Game.Instance.HeightScaleFGalaxyLobby : Game.Instance.HeightScaleFGalaxy;
        DisplayOnly_EffectiveGalaxyLocationCenter = ZenmevelPoint.Create( ( GalaxyLocationOriginalCenter.X / widthScale ).IntValue, ( GalaxyLocationOriginalCenter.Y / heightScale ).IntValue );
    }

    /// <summary>
    /// The ring around a planet on the galaxy map, in its owner's colour; white around the planet
    /// being viewed.
    /// </summary>
    public void RenderGalaxyViewCircle( UnityRenderer R, bool IsForLobby )
    {
        if ( IsObstacle || ( IsOffroad && !OffroadScenarioLogic.Instance.GetDoesGameHaveAnyChampionPlayers() ) )
            return;
        if ( !KnownToHumans() && !( IsForLobby && StartingBonusShipType != ShipType.None ) )
            return;
        if ( galaxyViewCircleImage == null )
            galaxyViewCircleImage = Game.Instance.GetGameImage( "GalaxyView/PlanetCircle", TextureWrapMode.Clamp );
        if ( galaxyViewCircleImage == null )
            return;
        Color color = ControllingPlayer >= 0 ? Game.Instance.players[ControllingPlayer].Color : ColorMath.Gray;
        if ( !IsForLobby && this == Game.Instance.LocalCurrentPlanetNonSim )
            color = ColorMath.White;
        R.DrawImage( galaxyViewCircleImage, DisplayOnly_EffectiveGalaxyLocationCenter.X, DisplayOnly_EffectiveGalaxyLocationCenter.Y, color, ShaderType.Normal, 0f,
            DrawFrom.CenterScreen, DrawLayer.GalaxyViewPlanetCirclesBySeries );
    }

    /// <summary>
    /// Loads the galaxy map's planet images once, on the main thread (see the fields in Planet.Destruction).
    /// </summary>
    public static void InitializeImages()
    {
        if ( GalaxyImage != null )
            return;
        GalaxyMaskImage = Game.Instance.GetGameImage( "GalaxyView/Planet/Mask", TextureWrapMode.Clamp );
        GalaxyHomeImage = Game.Instance.GetGameImage( "GalaxyView/Planet/Home", TextureWrapMode.Clamp );
        GalaxyHomeMaskImage = Game.Instance.GetGameImage( "GalaxyView/Planet/HomeMask", TextureWrapMode.Clamp );
        GalaxySmallImage = Game.Instance.GetGameImage( "GalaxyView/Planet/Small", TextureWrapMode.Clamp );
        GalaxyOffroadImage = Game.Instance.GetGameImage( "GalaxyView/Planet/Offroad", TextureWrapMode.Clamp );
        GalaxyOffroadSmallImage = Game.Instance.GetGameImage( "GalaxyView/Planet/OffroadSmall", TextureWrapMode.Clamp );
        GalaxyNomadImage = Game.Instance.GetGameImage( "GalaxyView/Planet/Nomad", TextureWrapMode.Clamp );
        GalaxyNomadMaskImage = Game.Instance.GetGameImage( "GalaxyView/Planet/NomadMask", TextureWrapMode.Clamp );
        GalaxyNomadSmallImage = Game.Instance.GetGameImage( "GalaxyView/Planet/NomadSmall", TextureWrapMode.Clamp );
        GalaxyDestroyedImage = Game.Instance.GetGameImage( "GalaxyView/Planet/Destroyed", TextureWrapMode.Clamp );
        WarpIconImage = Game.Instance.GetGameImage( "GalaxyView/Planet/WarpIcon", TextureWrapMode.Clamp );
        GalaxyImage = Game.Instance.GetGameImage( "GalaxyView/Planet/Planet", TextureWrapMode.Clamp );
    }
}
