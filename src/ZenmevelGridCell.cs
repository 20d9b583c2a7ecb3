using UnityEngine;

/// <summary>
/// One cell of a ZenmevelGridRow: text or an image. A cell drawn as a button, or with a click
/// delegate, can be clicked.
/// </summary>
public class ZenmevelGridCell
{
    public string Text = "";
    public GameImage Image = null;
    public bool IsHeader = false;
    public bool ShouldDrawAsButton = false;
    public ZenmevelButtonClickDelegate ClickDelegate = null;
    public Color ForegoundColor = ColorMath.White;
    /// <summary>
    /// Fully transparent by default, which draws no background.
    /// </summary>
    public Color BackgroundColor = new Color( 0, 0, 0, 0 );

    /// <summary>
    /// Empties the cell for reuse; header cells keep what they have.
    /// </summary>
    public void ClearContents()
    {
        this.Text = "";
        this.Image = null;
        this.ShouldDrawAsButton = false;
    }
}
