/// <summary>
/// Holds per-object movement, drawing and mouse-hover state for an OtherObject, plus optional shot
/// and wormhole sub-records that stay null unless assigned. Reset puts every field back to its
/// starting value and passes the owning object to whichever sub-records are present, so one
/// instance can be reused for a new object. SetCursorIsOver works out CursorIsOver from the mouse
/// position, at most once per turn unless told otherwise.
/// </summary>
public class OtherObjectMobileData
{
    public int LastMovedX = 0;
    public int LastMovedY = 0;
    public bool IsMoving = false;
    public int ExistedSinceGameSecond = 0;
    public float DrawScale = 1f;
    public int WorkingDistance = 0;
    public int VisibilityDelay = 0;
    public OtherObjectShotData ShotData = null;
    public OtherObjectWormholeData WormholeData = null;
    public float RemainingSecondsNonSim = -1;
    public int CheckSkipCount = 0;
    public ZenmevelPoint DestinationPoint = ZenmevelPoint.Create( 0, 0 );

    /// <summary>
    /// The sub-records are reset in place rather than dropped, so an object keeps its ShotData or
    /// WormholeData allocation across reuse.
    /// </summary>
    public void Reset( OtherObject Obj )
    {
        this.RemainingSecondsNonSim = -1;
        this.VisibilityDelay = 0;
        this.DrawScale = 1f;
        if ( this.ShotData != null ) this.ShotData.Reset( Obj );
        if ( this.WormholeData != null ) this.WormholeData.Reset( Obj );
        this.LastMovedX = 0;
        this.LastMovedY = 0;
        this.IsMoving = false;
        this.CheckSkipCount = 0;
        this.DestinationPoint.X = 0;
        this.DestinationPoint.Y = 0;
    }

    public bool CursorIsOver = false;
    private int lastCursorIsOverTurn = 0;
    public void ClearCursorIsOver()
    {
        // Zeroing the stored turn lets the next SetCursorIsOver recompute instead of returning
        // early while Turn is above zero.
        this.CursorIsOver = false;
        this.lastCursorIsOverTurn = 0;
    }
    public void SetCursorIsOver( OtherObject Obj, bool IsFarZoom, bool OverrideLastTurn )
    {
        // While waiting on the next turn the hover test runs on every call and the turn stamp is
        // left alone; otherwise a second call in the same running turn returns early unless
        // OverrideLastTurn is set.
        if (!Game.Instance.WaitingOnNextTurn )
        {
            if ( this.lastCursorIsOverTurn >= Game.Instance.Turn && Game.Instance.RunStatus == RunStatus.Running && !OverrideLastTurn && Game.Instance.RunStatus != RunStatus.Paused )
                return;
            this.lastCursorIsOverTurn = Game.Instance.Turn;
        }
        // Far zoom compares screen pixels against the far-zoom sprite's half width; any type other
        // than EnergyCapsule or Wormhole leaves CursorIsOver at its previous value.
        if (IsFarZoom)
        {
            switch ( Obj.TypeData.Type )
            {
                case ForegroundObjectType.EnergyCapsule:
                case ForegroundObjectType.Wormhole:
                {
                    ZenmevelPoint DrawPoint = Game.Instance.PointToCursor( Obj.LocationCenter );
                    int radiusLess5Pixels = Obj.Animator.FarZoomImage.SpriteHalfWidth;
                    int dist = Mat.ApproxDistanceBetweenPointsFast( ZenmevelMouseInput.NonGUIInstance.ScreenPoint, DrawPoint, radiusLess5Pixels );
                    this.CursorIsOver = dist <= radiusLess5Pixels;
                }
                    break;
            }
        }
        else
        {
            // Close zoom measures in world units with fixed radii: 120 for a wormhole and 30 for
            // an energy capsule, so a cursor 100 units from a wormhole counts as over it.
            switch ( Obj.TypeData.Type )
            {
                case ForegroundObjectType.Wormhole:
                {
                    int dist = Mat.ApproxDistanceBetweenPointsFast( ZenmevelMouseInput.NonGUIInstance.WorldPoint, Obj.LocationCenter, 120 );
                    this.CursorIsOver = dist <= 120;
                }
                    break;
                case ForegroundObjectType.EnergyCapsule:
                {
                    int dist = Mat.ApproxDistanceBetweenPointsFast( ZenmevelMouseInput.NonGUIInstance.WorldPoint, Obj.LocationCenter, 30 );
                    this.CursorIsOver = dist <= 30;
                }
                    break;
            }
        }
    }
}
