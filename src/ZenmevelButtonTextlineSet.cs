/*
 * Draws a vertical list of TextLine rows, each a button whose height comes from the item's
 * TextSize, with up to three stacked images and two text strings drawn over it through the game
 * renderer. Optional delegates supply each row's content, its button style, and click and
 * mouseover handling. Clicks are gathered during the pass and queued with the GUI manager after
 * the scroll view closes, with a double-click flag for batches less than 0.3 seconds apart. The
 * scroll content height is the sum of the row heights. ScrollToBottomOnNextDraw and
 * ResetScrollPosition are requests that the next Render carries out. Mouseover turns each row into
 * screen coordinates using where the window was last drawn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Zenmevel.Universal;
using Zenmevel.HotM.ExternalVis;

/**
 * Specifically for where you want to show a picture, colored under the picture, and text on the left or right of the picture.
 * It also supports appending different fonts of text over each other, for more complex text displays.
 * It supports item clicks, mouse overs, and scrolling.  It is useful for things like the message box, or the region details list.
 */
public class ZenmevelButtonTextlineSet : AbstractZenmevelControl
{
    private List<TextLine> items = new List<TextLine>();
    private Rect scrollViewRect;
    private Vector2 scrollPosition;

    public bool CenterTextHorizontally = true;
    public bool CenterTextVertically = true;
    public bool CenterSecondaryTextHorizontally = true;
    public bool CenterSecondaryTextVertically = true;
    /// <summary>
    /// Added to a fixed 4-pixel inset from the row's top-left corner; the two text offsets shift
    /// their text rects from the row's top-left in the same way.
    /// </summary>
    public Vector2 ImageOffset = new Vector2( 0.0f, 0.0f );
    public Vector2 TextOffset = new Vector2( 0.0f, 0.0f );
    public Vector2 SecondaryTextOffset = new Vector2( 0.0f, 0.0f );

    public bool AlwaysShowScrollbar = true;
    public bool NeverShowScrollbar = false;
    /// <summary>
    /// A one-shot request that Render clears as soon as it applies it.
    /// </summary>
    public bool ScrollToBottomOnNextDraw = false;
    private ZenmevelButtonSetItemClicked<TextLine> itemClickedDelegate = null;
    private ZenmevelButtonSetItemToGUIContentDelegate<TextLine> itemToGUIContentDelegate = null;
    private ZenmevelButtonSetItemMouseoverDelegate<TextLine> itemMouseoverDelegate = null;
    private ZenmevelGetGUIStyleForItemDelegate<TextLine> getGUIStyleForItemDelegate = null;
    private List<TextLine> clickedItems = new List<TextLine>();
    private float lastClicked;
    /// <summary>
    /// Stays set, and keeps forcing the position to 0,0 on each Render, until BeginScrollView
    /// actually returns 0,0.
    /// </summary>
    private bool resetScrollPositionNext = false;
    #region API methods

    public void SetItems( IEnumerable<TextLine> Items )
    {
        this.items.Clear();
        if ( Items != null )
            this.items.AddRange( Items );
    }

    public List<TextLine> GetItems() { return this.items; }

    public void AddItem( TextLine NewItem )
    {
        this.items.Add( NewItem );
    }

    public void ClearItems()
    {
        this.items.Clear();
    }

    public void RemoveItem( TextLine ItemToRemove )
    {
        if ( this.items.Contains( ItemToRemove ) )
            this.items.Remove( ItemToRemove );
    }

    public void SetItemClickedDelegate( ZenmevelButtonSetItemClicked<TextLine> NewItemClickedDelegate )
    {
        this.itemClickedDelegate = NewItemClickedDelegate;
    }
    
    public void SetItemToGUIContentDelegate( ZenmevelButtonSetItemToGUIContentDelegate<TextLine> NewItemToGUIContentDelegate )
    {
        this.itemToGUIContentDelegate = NewItemToGUIContentDelegate;
    }

    public void SetItemMouseoverDelegate( ZenmevelButtonSetItemMouseoverDelegate<TextLine> NewItemMouseoverDelegate )
    {
        this.itemMouseoverDelegate = NewItemMouseoverDelegate;
    }

    public void SetGetGUIStyleForItemDelegate( ZenmevelGetGUIStyleForItemDelegate<TextLine> NewGetGUIStyleForItemDelegate )
    {
        this.getGUIStyleForItemDelegate = NewGetGUIStyleForItemDelegate;
    }

    public void ResetScrollPosition()
    {
        this.resetScrollPositionNext = true;
    }

    /**
     *
     * Returns the current total height of the items
     */
    public float GetTotalHeightOfItems()
    {
        // Sums the same TextSize heights that Render uses for the rows, so the content height
        // matches the drawn rows; an empty list gives 0, which Render raises to the visible
        // height.
        float totalHeight = 0;
        TextLine item;
        for (int i = 0; i < this.items.Count; i++ )
        {
            item = this.items[i];
            totalHeight += item.TextSize.Height;
        }
        return totalHeight;
    }
    #endregion
    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        Rect actualLocation = this.GetBounds( ParentBounds );
        // Read once per Render and used only to map row rects into screen space for mouseover.
        Rect lastDrawnInWindow = this.LastDrawnInWindow.Bounds;
        float internalX = 0;
        float internalY = 0;

        if( !this.NeverShowScrollbar )
        {
            this.scrollViewRect.width = this.childBounds.width - 20;//20 for scroll bar
            this.scrollViewRect.height = this.GetTotalHeightOfItems();
            if (this.scrollViewRect.height < actualLocation.height)
                this.scrollViewRect.height = actualLocation.height;

            if( this.ScrollToBottomOnNextDraw )
            {
                // Asks for the content's full width and height, its far corner, so the view is
                // placed at the end of the content.
                this.scrollPosition = new Vector2(this.scrollViewRect.width, this.scrollViewRect.height );

                this.ScrollToBottomOnNextDraw = false;
            }
            // Applied after the scroll-to-bottom request, so when both are pending in the same
            // draw the reset wins.
            if( this.resetScrollPositionNext )
                this.scrollPosition = new Vector2(0f, 0f);
            this.scrollPosition = GUI.BeginScrollView(actualLocation, this.scrollPosition, this.scrollViewRect, false, this.AlwaysShowScrollbar);
            if (this.resetScrollPositionNext && this.scrollPosition.x == 0 && this.scrollPosition.y == 0)
                this.resetScrollPositionNext = false;
        }
        else
        {
            internalX = actualLocation.x;
            internalY = actualLocation.y;
        }

        float useX = internalX;
        float useY = internalY;
        // Always 20 less than the control's width, even when NeverShowScrollbar is set.
        float useWidth = actualLocation.width - 20;//to account for scroll
        this.clickedItems.Clear();

        int drawnItemsPerColumn = 0;

        for (int i = 0; i < this.items.Count; i++)
        {
            TextLine item = this.items[i];
            ZenmevelGUIContent content;
            if (this.itemToGUIContentDelegate == null)
                content = ZenmevelGUIContent.GetNextFree(item.ToString());
            else
                content = this.itemToGUIContentDelegate(item);

            GUIStyle itemStyle;
            if (this.getGUIStyleForItemDelegate == null)
                itemStyle = null;
            else
                itemStyle = this.getGUIStyleForItemDelegate(item);

            // Each row is as tall as its item's TextSize.Height and is as wide as the control
            // minus the scroll-bar allowance.
            Rect location = new Rect(useX, useY, useWidth, item.TextSize.Height);
            if( itemStyle == null )
            {
                if (GUI.Button(location, ""))
                    if( this.IsEnabled )
                        this.clickedItems.Add(item);
            }else
            {
                if (GUI.Button(location, "", itemStyle))
                    if( this.IsEnabled )
                        this.clickedItems.Add(item);
            }

            // The bottom, middle and top images are drawn in that order at the same inset point. A
            // non-white diffuse colour draws an extra tinted texture over its image.
            if ( content.BottomImage != null && Game.IsLastOnGUICallBeforeActualRepaint)
            {
                Game.Instance.renderer.DrawGUITexture(content.BottomImage, location.xMin + 4 + this.ImageOffset.x, location.yMin + 4 + this.ImageOffset.y);
                if ( content.BottomImageDiffuseColor != ColorMath.White )
                {
                    Texture2D texture = ZenmevelGUIContent.GetTextureByColorAndSideLength(content.BottomImage, content.BottomImageDiffuseColor, content.BottomImage.width );
                    Game.Instance.renderer.DrawGUITexture(texture, location.xMin + 4 + this.ImageOffset.x, location.yMin + 4 + this.ImageOffset.y);
                }
            }
            if ( content.MiddleImage != null && Game.IsLastOnGUICallBeforeActualRepaint)
            {
                Game.Instance.renderer.DrawGUITexture(content.MiddleImage, location.xMin + 4 + this.ImageOffset.x, location.yMin + 4 + this.ImageOffset.y);
                if (content.MiddleImageDiffuseColor != ColorMath.White)
                {
                    Texture2D texture = ZenmevelGUIContent.GetTextureByColorAndSideLength(content.MiddleImage, content.MiddleImageDiffuseColor, content.MiddleImage.width);
                    Game.Instance.renderer.DrawGUITexture(texture, location.xMin + 4 + this.ImageOffset.x, location.yMin + 4 + this.ImageOffset.y);
                }
            }
            if ( content.TopImage != null && Game.IsLastOnGUICallBeforeActualRepaint)
            {
                Game.Instance.renderer.DrawGUITexture(content.TopImage, location.xMin + 4 + this.ImageOffset.x, location.yMin + 4 + this.ImageOffset.y);
                if (content.TopImageDiffuseColor != ColorMath.White)
                {
                    Texture2D texture = ZenmevelGUIContent.GetTextureByColorAndSideLength(content.TopImage, content.TopImageDiffuseColor, content.TopImage.width);
                    Game.Instance.renderer.DrawGUITexture(texture, location.xMin + 4 + this.ImageOffset.x, location.yMin + 4 + this.ImageOffset.y);
                }
            }

            if ( content.Text != null && content.Text != "" )
            {
                // The text rect keeps the full row size but starts at the offset, so a positive
                // offset pushes part of the rect past the row.
                float textX = location.xMin + this.TextOffset.x;
                float textY = location.yMin + this.TextOffset.y;
                
                ZenmevelGUIManager.Instance.DrawTextViaRenderer(new Rect(textX, textY, location.width, location.height), content.Text, content.TextFont, this.CenterTextHorizontally, this.CenterTextVertically, content.TextMainColor);
            }

            if( content.SecondaryText != null && content.SecondaryText != "" )
            {
                float secondaryTextX = location.xMin + this.SecondaryTextOffset.x;
                float secondaryTextY = location.yMin + this.SecondaryTextOffset.y;
                
                ZenmevelGUIManager.Instance.DrawTextViaRenderer(new Rect(secondaryTextX, secondaryTextY, location.width, location.height), content.SecondaryText, content.SecondaryTextFont, this.CenterSecondaryTextHorizontally, this.CenterSecondaryTextVertically, content.SecondaryTextMainColor);
            }

            // increment for next pass
            drawnItemsPerColumn++;
            // Rows only stack downward; this control has no columns.
            useY += location.height;

            // A row rect inside the scroll view is local to it, so it is turned into the screen
            // coordinates of MousePositionFromTopLeft using where the window was last drawn plus
            // this control's offset inside it. Without the scroll view it already is in them.
            location.x += this.NeverShowScrollbar ? 0f : lastDrawnInWindow.x + this.childBounds.x;
            location.y += this.NeverShowScrollbar ? 0f : lastDrawnInWindow.y + this.childBounds.y;
            if( !this.NeverShowScrollbar )
                location.y -= this.scrollPosition.y;
            // Unlike the button set, no null check is made on the item, and the raw
            // MousePositionFromTopLeft is compared with the screen-space row rect.
            if ( this.itemMouseoverDelegate != null )
                if (location.Contains(MousePositionFromTopLeft))
                    this.itemMouseoverDelegate.Invoke(item);
        }

        if( !this.NeverShowScrollbar )
            GUI.EndScrollView();


        if (this.clickedItems.Count > 0)
        {
            bool doubleClick = false;
            // Example: a click at 5.25 s after one at 5.0 s gives a 0.25 s gap and is flagged as a
            // double click, while a gap of 0.3 s or more is not.
            if (Time.time - this.lastClicked < 0.3f)
                doubleClick = true;

            // Now that the event has repainted, go ahead and process the click event(s).
            for (int i = 0; i < this.clickedItems.Count; i++)
            {
                TextLine item = clickedItems[i];
                if (this.itemClickedDelegate != null)
                {
                    // The manager calls the delegate later, and every row clicked in this pass
                    // gets the same doubleClick flag.
                    ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled<TextLine>(itemClickedDelegate, item, doubleClick);
                }

            }
            this.lastClicked = Time.time;
        }

    }
}
