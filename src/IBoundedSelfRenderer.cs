using UnityEngine;

/// <summary>
/// An item of a ZenmevelButtonSetSelfRender: it draws its own content into its button's rect.
/// </summary>
public interface IBoundedSelfRenderer
{
    /// <summary>
    /// Null draws the skin's plain button.
    /// </summary>
    GUIStyle Style { get; }
    void RenderSelf( Rect buttonRect, bool IsEnabled );
}
