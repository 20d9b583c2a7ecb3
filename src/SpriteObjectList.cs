using System.Collections.Generic;

/// <summary>
/// Sprite objects handed out for queued draws (one per draw this frame, reused the next frame)
/// and one of each kind for immediate draws, which are drawn before the next is filled.
/// </summary>
public class SpriteObjectList
{
    private static readonly List<SpriteObjectList> allLists = new List<SpriteObjectList>();

    public readonly SpriteObjectNone SpriteObjectNoneDirect = new SpriteObjectNone();
    public readonly SpriteObjectBasic SpriteObjectBasicDirect = new SpriteObjectBasic();
    public readonly SpriteObjectExtended SpriteObjectExtendedDirect = new SpriteObjectExtended();

    private readonly List<SpriteObjectNone> nones = new List<SpriteObjectNone>();
    private readonly List<SpriteObjectBasic> basics = new List<SpriteObjectBasic>();
    private readonly List<SpriteObjectExtended> extendeds = new List<SpriteObjectExtended>();
    private int nextNone, nextBasic, nextExtended;

    public SpriteObjectList()
    {
        allLists.Add( this );
    }

    /// <summary>
    /// Called once per frame: the queued objects of the last frame are free again.
    /// </summary>
    public static void ResetAll()
    {
        foreach ( SpriteObjectList list in allLists )
        {
            list.nextNone = 0;
            list.nextBasic = 0;
            list.nextExtended = 0;
        }
    }

    public SpriteObjectNone GetNextSpriteObjectNone()
    {
        if ( nextNone == nones.Count )
            nones.Add( new SpriteObjectNone() );
        return nones[nextNone++];
    }

    public SpriteObjectBasic GetNextSpriteObjectBasic()
    {
        if ( nextBasic == basics.Count )
            basics.Add( new SpriteObjectBasic() );
        return basics[nextBasic++];
    }

    public SpriteObjectExtended GetNextSpriteObjectExtended()
    {
        if ( nextExtended == extendeds.Count )
            extendeds.Add( new SpriteObjectExtended() );
        return extendeds[nextExtended++];
    }
}
