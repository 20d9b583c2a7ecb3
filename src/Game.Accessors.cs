using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Game {
    #region local player
    /// <summary>
    /// The player this process is logged in as, or the one whose interface it shows; the two
    /// differ while the interface is switched to another player, for instance to design their
    /// ship. -1 means none, as for a spectator.
    /// </summary>
    public int GetLocalPlayerNumber( GetLocalPlayerCallType CallType ) {
        if ( CallType == GetLocalPlayerCallType.WhichPlayerIsThisProcessLoggedInAs )
            return this.loggedInLocalPlayerNumber;
        return this.userInterfaceLocalPlayerNumber;
    }
    public int GetLocalPlayerNumber() {
        return this.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor );
    }
    public Player GetLocalPlayer( GetLocalPlayerCallType CallType ) {
        int number = this.GetLocalPlayerNumber( CallType );
        if ( number < 0 || number >= this.players.Length ) return null;
        return this.players[number];
    }

    /// <summary>
    /// Logs this process in as the player, and shows that player's interface.
    /// </summary>
    public void SetLoggedInLocalPlayerNumberAs( int PlayerNumber ) {
        this.loggedInLocalPlayerNumber = PlayerNumber;
        this.SetUserInterfaceLocalPlayerNumber( PlayerNumber, false );
    }

    /// <summary>
    /// Shows the interface for another player. Unless KeepSelection is set, the ships selected for
    /// the previous player are let go.
    /// </summary>
    public void SetUserInterfaceLocalPlayerNumber( int PlayerNumber, bool KeepSelection ) {
        this.userInterfaceLocalPlayerNumber = PlayerNumber;
        this.relatedPlayer = PlayerNumber;
        if ( !KeepSelection )
            this.ClearLocalShipSelection();
        this.SelectedChangedNonSim = true;
        IsThereAnyReasonToDrawAFrameRightNow = true;
    }
    #endregion

    #region planets and objects
    public Planet AddPlanet( int PlanetNumber, int X, int Y, PlanetType Type, int ImageTypeAddendum ) {
        Planet planet = new Planet( PlanetNumber, X, Y, Type, ImageTypeAddendum, true );
        this.planets.Add( planet );
        return planet;
    }

    /// <summary>
    /// The view of the planet being left is remembered. The planet shown next gets its remembered
    /// centre back, and its remembered zoom when RestoreOldSettings is set.
    /// </summary>
    public void SetCurrentPlanet( Planet NewPlanet, bool RestoreOldSettings ) {
        Planet oldPlanet = this.LocalCurrentPlanetNonSim;
        if ( oldPlanet != null && oldPlanet != NewPlanet ) {
            oldPlanet.HasLastLocalPlayerPositionsNonSim = true;
            oldPlanet.LastLocalPlayerViewportCenterNonSim = ZenmevelPoint.Create( this.ViewportCenterX, this.ViewportCenterY );
            oldPlanet.LastLocalPlayerZoomNonSim = this.Zoom;
        }
        this.LocalCurrentPlanetNonSim = NewPlanet;
        if ( NewPlanet != null && NewPlanet != oldPlanet && NewPlanet.HasLastLocalPlayerPositionsNonSim ) {
            this.SetViewportCenter( NewPlanet.LastLocalPlayerViewportCenterNonSim.X, NewPlanet.LastLocalPlayerViewportCenterNonSim.Y );
            if ( RestoreOldSettings )
                this.SetZoomWithSpeed( NewPlanet.LastLocalPlayerZoomNonSim, true, true, Mat.Zero );
        }
        this.SelectedChangedNonSim = true;
        IsThereAnyReasonToDrawAFrameRightNow = true;
    }
    public void SetPlanet( Planet NewPlanet, bool IsFromWormhole ) {
        this.SetPlanet( NewPlanet, IsFromWormhole, false );
    }

    public ForegroundObject TryGetFgObject( int FGObjectNumber ) {
        ForegroundObject obj;
        if ( this.globalFgObjectsInternal.TryGetValue( FGObjectNumber, out obj ) )
            return obj;
        return null;
    }

    /// <summary>
    /// Only types whose ShouldBeTrackedInGalaxyWideCountsByType is set are counted.
    /// </summary>
    public int GetGalaxyWideCountOfSpecialType( ForegroundObjectType Type ) {
        if ( !this.galaxyWideUnitTypeCountsForSpecialTypesOnly.GetHasKey( Type ) )
            return 0;
        return this.galaxyWideUnitTypeCountsForSpecialTypesOnly.GetItemForKey( Type );
    }

    public ForegroundObject AddFgObject( int FGObjectNumber, int X, int Y, Planet Planet, ForegroundObjectType Type, int PlayerNumber,
        bool OffsetFromPlanetAreaCenter, bool IsPlayerBuying, bool PlaySound, bool ScheduleCollisionDetection, bool SkipCollisionDetection,
        bool IgnoreCaps, bool IgnoreDisabled ) {
        return this.AddFgObject( FGObjectNumber, X, Y, Planet, Type, PlayerNumber, OffsetFromPlanetAreaCenter, IsPlayerBuying, PlaySound,
            ScheduleCollisionDetection, SkipCollisionDetection, IgnoreCaps, IgnoreDisabled, ActionStatus.Normal, null, -1, false );
    }
    public ForegroundObject AddFgObject( int FGObjectNumber, int X, int Y, Planet Planet, ForegroundObjectType Type, int PlayerNumber,
        bool OffsetFromPlanetAreaCenter, bool IsPlayerBuying, bool PlaySound, bool ScheduleCollisionDetection, bool SkipCollisionDetection,
        bool IgnoreCaps, bool IgnoreDisabled, ActionStatus AStatus, ForegroundObject OverrideParentShipForModule, int OverrideSlotIndexForModule,
        bool CancelIfCollides ) {
        AddFGObjectFailureReason failureReason;
        return this.AddFgObject( FGObjectNumber, X, Y, Planet, Type, PlayerNumber, OffsetFromPlanetAreaCenter, IsPlayerBuying, PlaySound,
            ScheduleCollisionDetection, SkipCollisionDetection, IgnoreCaps, IgnoreDisabled, AStatus, OverrideParentShipForModule,
            OverrideSlotIndexForModule, CancelIfCollides, false, false, false, null, out failureReason );
    }

    /// <summary>
    /// Objects removed without a stated reason die with their death events.
    /// </summary>
    public void RemoveFgObject( ForegroundObject obj ) {
        this.RemoveFgObject( obj, true );
    }
    #endregion

    #region images and sounds
    public GameImage GetGameImage( string TextureLookupName ) {
        return this.GetGameImage( TextureLookupName, TextureWrapMode.Clamp );
    }
    /// <summary>
    /// The side length is taken from the image file itself once it is loaded.
    /// </summary>
    public GameImage LoadImage( string TextureLookupName, int SideLength, CompressionType Compression, TextureWrapMode WrapMode ) {
        return this.LoadImage( TextureLookupName, false, Compression, WrapMode );
    }
    public GameImage LoadImage( string TextureLookupName, int SideLength, int ExpansionNumber, CompressionType Compression, TextureWrapMode WrapMode ) {
        return this.LoadImage( TextureLookupName, SideLength, Compression, WrapMode );
    }
    public GameImage LoadShipIcon( string TextureLookupName, int SideLength, int ExpansionNumber ) {
        return this.LoadImage( TextureLookupName, SideLength, ExpansionNumber, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp );
    }
    public bool PlaySound( string Filename ) {
        return this.PlaySound( Filename, SoundType.Interface );
    }
    #endregion
}
