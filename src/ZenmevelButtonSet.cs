/*
 * Draws a generic list of items as a grid of IMGUI buttons, by default one per row inside a scroll
 * view. Callers fill the items and set the delegates, and then Render runs on each GUI pass.
 * Render lays out the cells, asks the content delegate for each item's images and text, and draws
 * them over an empty button. Only one click per pass is kept, the last one in list order. That
 * click goes to ZenmevelGUIManager to be run later, with a double-click flag worked out from
 * lastClicked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scrollable list of item buttons, one per row, or several per row when a width per item is
/// set. Each item's look comes from its ZenmevelGUIContent; clicks are queued with the GUI manager.
/// </summary>
public class ZenmevelButtonSet<ItemType> : AbstractZenmevelControl
{
    private readonly List<ItemType> items = new List<ItemType>();
    /// <summary>
    /// Row height in pixels, which is also each button's height; rows sit at multiples of it.
    /// </summary>
    private int heightPerItem = 26;
    /// <summary>
    /// -1 means each item spans the whole width (less the scrollbar).
    /// </summary>
    private int widthPerItem = -1;
    /// <summary>
    /// Passed as the vertical-scrollbar flag to GUI.BeginScrollView; it has no effect when
    /// NeverShowScrollbar is set.
    /// </summary>
    public bool AlwaysShowScrollbar = false;
    /// <summary>
    /// Drops the scroll view, so items are placed straight at the control's bounds and nothing in
    /// Render limits how far down they go.
    /// </summary>
    public bool NeverShowScrollbar = false;
    /// <summary>
    /// Used only when the style delegate is missing or gives null; NoBackgroundStyle then replaces
    /// the default button look.
    /// </summary>
    public bool NoButtonBackgrounds = false;
    public bool CenterTextHorizontally = true;
    /// <summary>
    /// Added to the 4-pixel inset at which DrawImage places every image.
    /// </summary>
    public Vector2 ImageOffset = new Vector2( 0, 0 );
    /// <summary>
    /// Kept between passes so the scroll view keeps where the user scrolled to.
    /// </summary>
    private Vector2 scrollPosition;
    private ZenmevelButtonSetItemClicked<ItemType> itemClickedDelegate = null;
    private ZenmevelButtonSetItemToGUIContentDelegate<ItemType> itemToGUIContentDelegate = null;
    private ZenmevelButtonSetItemMouseoverDelegate<ItemType> itemMouseoverDelegate = null;
    private ZenmevelGetGUIStyleForItemDelegate<ItemType> getGUIStyleForItemDelegate = null;
    /// <summary>
    /// Time.time of the previous accepted click, which Render compares against to detect double
    /// clicks.
    /// </summary>
    private float lastClicked;

    /// <summary>
    /// Copies the elements, so later changes to the caller's collection don't show here; null
    /// leaves the list empty.
    /// </summary>
    public void SetItems( IEnumerable<ItemType> Items )
    {
        this.items.Clear();
        if ( Items != null )
            this.items.AddRange( Items );
    }

    /// <summary>
    /// Returns the live list rather than a copy, so edits to it show on the next Render.
    /// </summary>
    public List<ItemType> GetItems() { return this.items; }

    public void AddItem( ItemType NewItem )
    {
        this.items.Add( NewItem );
    }

    public void ClearItems()
    {
        this.items.Clear();
    }

    public int GetHeightPerItem() { return this.heightPerItem; }
    public void SetHeightPerItem( int HeightPerItem )
    {
        this.heightPerItem = HeightPerItem;
    }

    /// <summary>
    /// Zero or less brings back full-width items, because Render only uses values above zero.
    /// </summary>
    public void SetWidthPerItem( int WidthPerItem )
    {
        this.widthPerItem = WidthPerItem;
    }

    public void SetItemClickedDelegate( ZenmevelButtonSetItemClicked<ItemType> NewItemClickedDelegate )
    {
        this.itemClickedDelegate = NewItemClickedDelegate;
    }

    public void SetItemToGUIContentDelegate( ZenmevelButtonSetItemToGUIContentDelegate<ItemType> NewItemToGUIContentDelegate )
    {
        this.itemToGUIContentDelegate = NewItemToGUIContentDelegate;
    }

    public void SetItemMouseoverDelegate( ZenmevelButtonSetItemMouseoverDelegate<ItemType> NewItemMouseoverDelegate )
    {
        this.itemMouseoverDelegate = NewItemMouseoverDelegate;
    }

    public void SetGetGUIStyleForItemDelegate( ZenmevelGetGUIStyleForItemDelegate<ItemType> NewGetGUIStyleForItemDelegate )
    {
        this.getGUIStyleForItemDelegate = NewGetGUIStyleForItemDelegate;
    }

    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        Rect actualLocation = this.GetBounds( ParentBounds );
        // 20 pixels are held back for the vertical scrollbar unless it is disabled.
        float usableWidth = actualLocation.width - ( this.NeverShowScrollbar ? 0 : 20 );
        float itemWidth = this.widthPerItem > 0 ? this.widthPerItem : usableWidth;
        // For example, a 320-wide control leaves 300; with widthPerItem 100 that gives 3 per row,
        // and with the default -1 each item is 300 wide, giving 1. Max keeps at least one per row
        // when an item is wider than the space.
        int perRow = Math.Max( 1, (int)( usableWidth / itemWidth ) );

        // Inside a scroll view items are placed in the view's own coordinates; without one they
        // are placed on the screen directly.
        float originX = 0;
        float originY = 0;
        if ( !this.NeverShowScrollbar )
        {
            // Ceiling division: 7 items at 3 per row gives (7 + 2) / 3 = 3 rows.
            int rows = ( this.items.Count + perRow - 1 ) / perRow;
            // The view is at least as tall as the control, so a short list still fills the area.
            Rect viewRect = new Rect( 0, 0, usableWidth, Math.Max( rows * this.heightPerItem, actualLocation.height ) );
            this.scrollPosition = GUI.BeginScrollView( actualLocation, this.scrollPosition, viewRect, false, this.AlwaysShowScrollbar );
        }
        else
        {
            originX = actualLocation.x;
            originY = actualLocation.y;
        }

        bool hasClickedItem = false;
        ItemType clickedItem = default( ItemType );
        for ( int i = 0; i < this.items.Count; i++ )
        {
            ItemType item = this.items[i];
            Rect location = new Rect( originX + ( i % perRow ) * itemWidth, originY + ( i / perRow ) * this.heightPerItem, itemWidth, this.heightPerItem );
            ZenmevelGUIContent content = this.itemToGUIContentDelegate != null ? this.itemToGUIContentDelegate( item ) : ZenmevelGUIContent.GetNextFree( item.ToString() );
            GUIStyle style = this.getGUIStyleForItemDelegate != null ? this.getGUIStyleForItemDelegate( item ) : null;
            if ( style == null && this.NoButtonBackgrounds )
                style = NoBackgroundStyle;
            // The button has empty text; the label and images are drawn over it by the calls
            // below.
            bool clicked = style == null ? GUI.Button( location, "" ) : GUI.Button( location, "", style );
            // A disabled control ignores clicks; if several buttons report a click in one pass,
            // the last one wins.
            if ( clicked && this.IsEnabled )
            {
                hasClickedItem = true;
                clickedItem = item;
            }

            // Images are drawn only on the final OnGUI call before the repaint, once per frame,
            // while the text calls below have no such gate here.
            if ( Game.IsLastOnGUICallBeforeActualRepaint )
            {
                this.DrawImage( content.BottomImage, content.BottomImageDiffuseColor, location );
                this.DrawImage( content.MiddleImage, content.MiddleImageDiffuseColor, location );
                this.DrawImage( content.TopImage, content.TopImageDiffuseColor, location );
            }
            if ( !string.IsNullOrEmpty( content.Text ) )
                ZenmevelGUIManager.Instance.DrawTextViaRenderer( location, content.Text, content.TextFont, this.CenterTextHorizontally, true, content.TextMainColor );
            if ( !string.IsNullOrEmpty( content.SecondaryText ) )
                ZenmevelGUIManager.Instance.DrawTextViaRenderer( location, content.SecondaryText, content.SecondaryTextFont, this.CenterTextHorizontally, true, content.SecondaryTextMainColor );

            if ( this.itemMouseoverDelegate != null )
            {
                // Moved into screen coordinates to compare with the mouse; rows scrolled out of
                // the visible area don't count.
                if ( !this.NeverShowScrollbar )
                {
                    // For example, an item at view y 52, in a control at screen y 100 that is
                    // scrolled down 30, lands at screen y 122.
                    location.x += actualLocation.x - this.scrollPosition.x;
                    location.y += actualLocation.y - this.scrollPosition.y;
                }
                // Both tests are needed, because an item scrolled out of sight can lie under the
                // mouse while outside actualLocation.
                if ( location.Contains( MousePositionFromTopLeft ) && actualLocation.Contains( MousePositionFromTopLeft ) )
                    this.itemMouseoverDelegate( item );
            }
        }

        // Pairs with BeginScrollView above, which ran only under the same condition.
        if ( !this.NeverShowScrollbar )
            GUI.EndScrollView();

        if ( hasClickedItem )
        {
            // A click within 0.3 seconds of the previous one counts as a double click.
            bool doubleClick = Time.time - this.lastClicked < 0.3f;
            if ( this.itemClickedDelegate != null )
                ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled<ItemType>( this.itemClickedDelegate, clickedItem, doubleClick );
            // Updated even when no click delegate is set, so the double-click timing always
            // follows the last accepted click.
            this.lastClicked = Time.time;
        }
    }

    /// <summary>
    /// Unless the colour is white, swaps in a tinted texture from ZenmevelGUIContent sized by the
    /// image's width, then draws it at the cell's top-left plus 4 pixels and ImageOffset.
    /// </summary>
    private void DrawImage( Texture2D Image, Color DiffuseColor, Rect Location )
    {
        if ( Image == null )
            return;
        if ( DiffuseColor != ColorMath.White )
            Image = ZenmevelGUIContent.GetTextureByColorAndSideLength( Image, DiffuseColor, Image.width );
        Game.Instance.renderer.DrawGUITexture( Image, Location.xMin + 4 + this.ImageOffset.x, Location.yMin + 4 + this.ImageOffset.y );
    }
}
