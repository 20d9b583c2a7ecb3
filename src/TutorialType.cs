/// <summary>
/// TutorialsWindow adds one button per value, in this order, each starting that tutorial.
/// </summary>
public enum TutorialType
{
    Basic1,
    Basic2,
    Basic3,
    Basic4,
    Intermediate
}
