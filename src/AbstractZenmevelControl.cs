using UnityEngine;

/// <summary>
/// Base of every control. childBounds is the control's rect relative to the top-left corner of
/// whatever it is drawn in (its window, or the screen for floating controls).
/// </summary>
public abstract class AbstractZenmevelControl
{
    public Rect childBounds;
    public bool IsVisible = true;
    public bool IsEnabled = true;
    /// <summary>
    /// The window that drew this control most recently; set by the window just before Render.
    /// </summary>
    public AbstractZenmevelWindow LastDrawnInWindow = null;
    /// <summary>
    /// -1 means no limit; otherwise an expanded dropdown list is cut off at this screen y.
    /// </summary>
    public int RestrictExpandedDropdownToBeAboveThisY = -1;
    private ZenmevelProcedureDelegate mouseoverDelegate = null;
    /// <summary>
    /// A style with nothing set, which draws no background.
    /// </summary>
    public static readonly GUIStyle NoBackgroundStyle = new GUIStyle();

    /// <summary>
    /// The control's rect in the same coordinates as ParentBounds.
    /// </summary>
    public Rect GetBounds( Rect ParentBounds )
    {
        return new Rect( ParentBounds.x + this.childBounds.x, ParentBounds.y + this.childBounds.y, this.childBounds.width, this.childBounds.height );
    }

    public void SetWidth( float Width )
    {
        this.childBounds.width = Width;
    }

    public void SetHeight( float Height )
    {
        this.childBounds.height = Height;
    }

    public void SetMouseoverDelegate( ZenmevelProcedureDelegate NewMouseoverDelegate )
    {
        this.mouseoverDelegate = NewMouseoverDelegate;
    }

    /// <summary>
    /// Calls the mouseover delegate, if any, when the mouse is within Bounds; returns whether it is.
    /// </summary>
    public bool TryMouseoverEvent( Rect Bounds, Vector3 MousePositionFromTopLeft )
    {
        if ( !Bounds.Contains( MousePositionFromTopLeft ) )
            return false;
        if ( this.mouseoverDelegate != null )
            this.mouseoverDelegate();
        return true;
    }

    public abstract void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft );

    #region Popup (expanded dropdown) content
    public virtual Rect GetLastPopupContentBounds()
    {
        return new Rect( 0, 0, 0, 0 );
    }

    /// <summary>
    /// Works out where the popup goes; called by ZenmevelGUIManager while this control is the
    /// expanded dropdown.
    /// </summary>
    public virtual void RenderPopupContent()
    {
    }

    /// <summary>
    /// Draws the popup's content inside the box the manager queued for it.
    /// </summary>
    public virtual void RenderActualPopupContent( int WindowLeftX, int WindowTopY )
    {
    }
    #endregion
}
