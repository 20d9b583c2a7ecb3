/// <summary>
/// Holds the state of a shot in flight: where it came from, who fired it, its range and damage
/// values, what it is set to kill, and whether a force field blocked or countered it. Reset returns
/// every field to zero, null or false so the record can serve a new shot.
/// </summary>
public class OtherObjectShotData
{






    public ZenmevelPoint ShotFrom;
    public ForegroundObject ShotBy;
    public int ShotAttackRange;
    public int ShotDamage;
    public int ShotEngineDamage;



    public ZenmevelPoint ShotBlockedCenter;
    public void Reset( OtherObject Obj )
    {
        this.IsInstaKilling = false;

        this.ShotFrom = ZenmevelPoint.Create( 0, 0 );
        this.ShotBy = null;
        this.RemainingEmissionDelayInPartsOfASecond = Mat.Zero;
        // Null targets are handed to Obj.SetShotObjectToKill instead of nulling FGObjectToKill and
        // OtherObjectToKill here; the call is skipped when both are already null.
        if ( this.FGObjectToKill != null || this.OtherObjectToKill != null )
            Obj.SetShotObjectToKill( null, null, false, 0, 0, null );
        this.IsShotBlocked = false;
        this.IsCounterShot = false;
        this.IsShotBeingCountered = false;
        this.ShotBlockedCenter = ZenmevelPoint.Create( 0, 0 );
        this.ShotBlockedRadius = 0;
        this.ShotBlockedForceField = null;
        this.ShotDamage = 0;
        this.ShotAttackRange = 0;
        this.ShotEngineDamage = 0;
        this.LastShotObjectToKillSetGameSecond = 0;
    }
    public ForegroundObject FGObjectToKill = null;
    public OtherObject OtherObjectToKill = null;
    public FInt RemainingEmissionDelayInPartsOfASecond = Mat.Zero;
    public int LastShotObjectToKillSetGameSecond = 0;
    public bool IsShotBlocked = false;
    public bool IsCounterShot = false;
    public bool IsShotBeingCountered = false;
    public int ShotBlockedRadius = 0;
    public ForegroundObject ShotBlockedForceField = null;
    public bool IsInstaKilling = false;
}
