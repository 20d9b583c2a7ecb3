/// <summary>
/// A nine-part (stretchable border) sprite queued in a draw layer; such layers draw them only
/// through the immediate path. CurrentSprite9PartIndex is the pool cursor, set back each frame.
/// </summary>
public class Delayed9PartSprite
{
    public static int CurrentSprite9PartIndex = -1;

    /// <summary>
    /// Nothing in the game queues nine-part sprites, so there is no piece to draw.
    /// </summary>
    public void RenderUseDrawMeshNow( int OuterZIndex )
    {
    }
}
