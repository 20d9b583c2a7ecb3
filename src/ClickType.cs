public enum ClickType
{
    Unrecognized,
    Left,
    Right,
    Middle
}
