/// <summary>
/// Value type recording which mouse button made a menu click. Create assigns all four flags, which
/// the language needs before a local struct can be returned.
/// </summary>
public struct ContextMenuClickData
{
    public bool IsLeftClick;
    public bool IsDoubleLeftClick;
    public bool IsRightClick;
    public bool IsMiddleClick;

    public static ContextMenuClickData Create(bool IsLeftClick, bool IsDoubleLeftClick, bool IsRightClick, bool IsMiddleClick)
    {
        ContextMenuClickData Result;
        Result.IsLeftClick = IsLeftClick;
        Result.IsDoubleLeftClick = IsDoubleLeftClick;
        Result.IsRightClick = IsRightClick;
        Result.IsMiddleClick = IsMiddleClick;
        return Result;
    }
}
