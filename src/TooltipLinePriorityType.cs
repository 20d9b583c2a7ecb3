/// <summary>
/// Kinds of tooltip line: an ordinary line or an item in a dropdown.
/// </summary>
public enum TooltipLinePriorityType
{
    Normal,
    DropdownItem
}
