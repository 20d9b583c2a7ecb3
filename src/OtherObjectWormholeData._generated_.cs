/// <summary>
/// Tracks whether a wormhole is active, where it leads and which exit offset comes next. Switching
/// the active flag also swaps the owner's Animator between two fixed entries of
/// ForegroundObject.TypeAnimators; Reset turns the wormhole off through that same path.
/// </summary>
public class OtherObjectWormholeData
{

    private bool isWormholeActive = false;
    public bool IsWormholeActive
    {
        get
        {
            return this.isWormholeActive;
        }
    }
    public void SetIsWormholeActive( OtherObject Obj, bool value )
    {
        // Returns early on no change or on a non-wormhole owner, so the Animator is only replaced
        // when the flag really flips.
        if ( this.isWormholeActive == value )
            return;
        if ( Obj.TypeData.Type != ForegroundObjectType.Wormhole )
            return;

        this.isWormholeActive = value;
        if ( this.isWormholeActive )
            Obj.Animator = ForegroundObject.TypeAnimators[262];
        else
            Obj.Animator = ForegroundObject.TypeAnimators[98];
    }
    public void Reset( OtherObject Obj )
    {

        this.WormholeEndpoint = null;
        this.SetIsWormholeActive( Obj, false );
        this.NextWormholeExitOffsetIndex = 0;
        this.LastGameSecondReset_NextWormholeExitOffsetIndex = 0;
    }
    public Planet WormholeEndpoint = null;
    public int NextWormholeExitOffsetIndex = 0;
    public int LastGameSecondReset_NextWormholeExitOffsetIndex = 0;
}
