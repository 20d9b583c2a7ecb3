/// <summary>
/// Separators of the older foreground object save format: fields are split by the delimiter and
/// lists within a field by the sub-delimiter, as in the current format.
/// </summary>
public static class FGObjectManager
{
    public const char FGObjectDelimiter = '|';
    public const char FGObjectSubDelimiter = ':';
}
