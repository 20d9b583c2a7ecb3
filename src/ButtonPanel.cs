/// <summary>
/// The panel a small button is shown on.
/// </summary>
public enum ButtonPanel
{
    None,
    Top,
    Center
}
