/*
 * Lays out a list of items as a grid of buttons with empty labels, optionally inside a scroll
 * view, and each item then draws its own content over its button. Render walks the items left to
 * right and wraps to a new row after itemsPerRow of them. It records clicks only while the control
 * is enabled, and it reports mouseover by testing each item's rect against a mouse position
 * shifted into the control's space. Clicks are gathered during the pass and handed to the GUI
 * manager once the scroll view is closed. SetWidthPerItem computes the column count from
 * childBounds as they stand when it is called.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenmevel.Universal;
using Zenmevel.HotM.ExternalVis;

/**
 * Predominantly used for SummaryWindow, this creates a list of clickable buttons. Each button renders itself (via IBoundedSelfRenderer.RenderSelf)
 */
public class ZenmevelButtonSetSelfRender : AbstractZenmevelControl
{
    /// <summary>
    /// May hold null entries, which still take up a grid slot and advance the layout but draw no
    /// button.
    /// </summary>
    private List<IBoundedSelfRenderer> items = new List<IBoundedSelfRenderer>();
    private Rect scrollViewRect;
    private Vector2 scrollPosition;
    /// <summary>
    /// Stays -1 until SetHeightPerItem is called, and Render uses it unchanged as both the row
    /// height and the per-item scroll content height.
    /// </summary>
    private int heightPerItem = -1;
    private int widthPerItem = -1;
    /// <summary>
    /// Changed only by SetWidthPerItem, so without that call every item goes on its own row.
    /// </summary>
    private int itemsPerRow = 1;
    public bool AlwaysShowScrollbar = true;
    public bool NeverShowScrollbar = false;
    /// <summary>
    /// Only ForGameButtonWindow changes the mouse position, adding a fixed nudge of 6 by 10 pixels;
    /// the other values leave it untouched.
    /// </summary>
    public ZenmevelButtonSetSelfRenderMouseoverCorrectionType MouseoverCorrectionType = ZenmevelButtonSetSelfRenderMouseoverCorrectionType.None;
    private ZenmevelButtonSetItemClicked<IBoundedSelfRenderer> itemClickedDelegate = null;
    private ZenmevelButtonSetItemMouseoverDelegate<IBoundedSelfRenderer> itemMouseoverDelegate = null;
    /// <summary>
    /// Rebuilt on every Render and emptied before the items are drawn, so it holds only the clicks
    /// from the current pass.
    /// </summary>
    private List<IBoundedSelfRenderer> clickedItems = new List<IBoundedSelfRenderer>();
    /// <summary>
    /// The Time.time of the previous batch of clicks, compared against the next batch to flag a
    /// double click.
    /// </summary>
    private float lastClicked;

    public void SetItems(IEnumerable<IBoundedSelfRenderer> Items)
    {
        this.items.Clear();
        if (Items != null)
            this.items.AddRange(Items);
    }

    public List<IBoundedSelfRenderer> GetItems() { return this.items; }

    public void AddItem(IBoundedSelfRenderer NewItem)
    {
        this.items.Add(NewItem);
    }

    public void ClearItems() {
        this.items.Clear();
    }

    public void RemoveItem(IBoundedSelfRenderer ItemToRemove)
    {
        // List.Remove takes out only the first matching entry, so a duplicate that was added twice
        // stays once.
        if (this.items.Contains(ItemToRemove))
            this.items.Remove(ItemToRemove);
    }

    /**
     *
     * Set the height of each item, so it can be clicked better
     */
    public int GetHeightPerItem() { return this.heightPerItem; }
    public void SetHeightPerItem(int HeightPerItem)
    {
        this.heightPerItem = HeightPerItem;
    }

    public void SetWidthPerItem(int WidthPerItem)
    {
        this.widthPerItem = WidthPerItem;
        // Example: a childBounds width of 300 with 90 per item gives 3.33, floored to 3 columns,
        // while a width of 60 gives 0, which is raised to 1.
        this.itemsPerRow = (int)Math.Floor((float)(this.childBounds.width / widthPerItem));
        if (this.itemsPerRow < 1)
            this.itemsPerRow = 1;
    }

    public void SetItemClickedDelegate(ZenmevelButtonSetItemClicked<IBoundedSelfRenderer> NewItemClickedDelegate)
    {
        this.itemClickedDelegate = NewItemClickedDelegate;
    }

    public void SetItemMouseoverDelegate(ZenmevelButtonSetItemMouseoverDelegate<IBoundedSelfRenderer> NewItemMouseoverDelegate)
    {
        this.itemMouseoverDelegate = NewItemMouseoverDelegate;
    }

    public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {

        Rect actualLocation = this.GetBounds(ParentBounds);

        float internalX = 0f;
        float internalY = 0f;

        // With a scroll view, rows are placed from 0,0 in the view's own coordinates; without one,
        // they start at the control's absolute position.
        if (!this.NeverShowScrollbar)
        {
            this.scrollViewRect.width = this.childBounds.width - 20;//20 for scroll bar
            // Counts one row per item whatever itemsPerRow is, and is then raised to at least the
            // visible height.
            this.scrollViewRect.height = this.heightPerItem * this.items.Count;
            if (this.scrollViewRect.height < actualLocation.height)
                this.scrollViewRect.height = actualLocation.height;

            this.scrollPosition = GUI.BeginScrollView(actualLocation, this.scrollPosition, this.scrollViewRect, false, this.AlwaysShowScrollbar);
        }else
        {
            internalX = actualLocation.x;
            internalY = actualLocation.y;
        }

        float useX = internalX;
        float useY = internalY;
        float useWidth = actualLocation.width - 20;//to account for scroll
        this.clickedItems.Clear();

        int drawnItemsThisRow = 0;
        int drawnItemsPerColumn = 0;

        // Moves the mouse into coordinates relative to the control's top-left corner, so it can be
        // compared with the row rects after they are adjusted below.
        Vector2 mousePositionFromTopLeft = new Vector2(MousePositionFromTopLeft.x - actualLocation.x, MousePositionFromTopLeft.y - actualLocation.y);
        switch (this.MouseoverCorrectionType)
        {
            case ZenmevelButtonSetSelfRenderMouseoverCorrectionType.ForGameButtonWindow:
                mousePositionFromTopLeft.x += 6f;
                mousePositionFromTopLeft.y += 10f;
                break;
            case ZenmevelButtonSetSelfRenderMouseoverCorrectionType.ForPlanetarySummaryWindow:
                break;
        }

        IBoundedSelfRenderer item;
        for (int i = 0; i < this.items.Count; i++)
        {
            item = items[i];
            // Uses the fixed item width when one is set, otherwise the full width minus the
            // scroll-bar allowance.
            Rect location = new Rect(useX, useY, this.widthPerItem != -1 ? this.widthPerItem : useWidth, this.heightPerItem);
            if(item != null)
            {
                GUIStyle style = item.Style;
                if( style == null )
                {
                    // The button gives the clickable area and its background, then RenderSelf
                    // draws the item's own visuals over it with the enabled state.
                    if (GUI.Button(location, ""))
                        if(this.IsEnabled)
                            this.clickedItems.Add(item);  // adds it to the list of items clicked so it can call the delegate later, removing several related issues.  Needed especially as the item may have started with a mouse click via keyboard input.
                }else
                {
                    if (GUI.Button(location, "", style))
                        if(this.IsEnabled)
                            this.clickedItems.Add(item);
                }
                item.RenderSelf(location, this.IsEnabled);
            }


            // End when went across or down the X number of items before a linebreak.
            drawnItemsThisRow++;
            // Example with itemsPerRow 3: items 0, 1 and 2 sit at x 0, w and 2w, then item 3
            // returns to internalX one row lower.
            useX += location.width;
            if (drawnItemsThisRow >= itemsPerRow)
            {
                drawnItemsPerColumn++;
                useY += location.height;
                drawnItemsThisRow = 0;
                useX = internalX;
            }

            // location still holds this item's position, since only useX and useY moved; it is
            // turned into the same space as the adjusted mouse position before the hit test.
            if (this.NeverShowScrollbar)
            {
                location.x = location.x - actualLocation.x;
                location.y = location.y - actualLocation.y;
            }
            else
                location.y -= this.scrollPosition.y;
            // Runs for null entries as well, so the mouseover delegate can receive null.
            if ( this.itemMouseoverDelegate != null )
                if (location.Contains(mousePositionFromTopLeft))
                    this.itemMouseoverDelegate.Invoke(item);
        }

        if (!this.NeverShowScrollbar)
            GUI.EndScrollView();


        if (this.clickedItems.Count > 0)
        {
            bool doubleClick = false;
            // Example: if the last batch was at 9.8 s and this one is at 10.0 s, the 0.2 s gap
            // counts as a double click.
            if (Time.time - this.lastClicked < 0.3f)
                doubleClick = true;

            // Now that the event has repainted, go ahead and process the click event(s).
            for (int i = 0; i < this.clickedItems.Count; i++)
            {
                item = clickedItems[i];
                if (this.itemClickedDelegate != null)
                {
                    // The manager calls the delegate later, and every item clicked in this pass
                    // gets the same doubleClick flag.
                    ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled<IBoundedSelfRenderer>(itemClickedDelegate, item, doubleClick);
                }

            }
            this.lastClicked = Time.time;
        }

    }
}
