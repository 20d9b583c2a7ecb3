/// <summary>
/// An animation counter: moves Increment steps per second (real time, or game time which stops
/// when paused) through MinIntCount up to but not including MaxIntCount, then wraps back, or with
/// CountsUpAndDown turns and runs back down. HasHitEnd tells that the top was reached once.
/// </summary>
public class Counter
{
    public readonly float Increment;
    public readonly int MinIntCount;
    public readonly int MaxIntCount;
    public readonly bool CountsUpAndDown;
    public readonly bool UsesRealtime;

    private float current;
    private bool isCountingDown;
    public bool HasHitEnd { get; private set; }

    public Counter( float Increment, int MinIntCount, int MaxIntCount, bool CountsUpAndDown, bool UsesRealtime )
    {
        this.Increment = Increment;
        this.MinIntCount = MinIntCount;
        this.MaxIntCount = MaxIntCount;
        this.CountsUpAndDown = CountsUpAndDown;
        this.UsesRealtime = UsesRealtime;
        Reset();
    }

    public int Count
    {
        get { return (int)current; }
    }

    public void Reset()
    {
        current = MinIntCount;
        isCountingDown = false;
        HasHitEnd = false;
    }

    /// <summary>
    /// Steps the counter by this frame's time and returns the new count.
    /// </summary>
    public int Update()
    {
        float range = MaxIntCount - MinIntCount;
        if ( range <= 0 )
            return MinIntCount;
        float step = Increment * ( UsesRealtime ? Game.Instance.RealFullDeltaTime : Game.Instance.GameDeltaTime );
        if ( isCountingDown )
        {
            current -= step;
            if ( current < MinIntCount )
            {
                current = MinIntCount;
                isCountingDown = false;
            }
        }
        else
        {
            current += step;
            if ( current >= MaxIntCount )
            {
                HasHitEnd = true;
                if ( CountsUpAndDown )
                {
                    current = MaxIntCount - 0.001f;
                    isCountingDown = true;
                }
                else
                    current = MinIntCount + ( current - MinIntCount ) % range;
            }
        }
        return Count;
    }
}
