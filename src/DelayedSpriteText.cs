/// <summary>
/// A text drawn as sprites in a draw layer. Game text goes through DelayedGUIText; nothing queues
/// these, so there is nothing to draw.
/// </summary>
public class DelayedSpriteText
{
    public void Render( int OuterZIndex, bool UseDrawMeshNow )
    {
    }
}
