/*
 * Shows a generic grid of buttons in a scroll view, each paired with an integer selection state
 * kept in a parallel list, where values above zero count as selected. SetItems, AddItem and
 * ClearItems keep the two lists the same length, and every new item starts at 0. A click runs the
 * click delegate to compute the item's new state, and the change delegate fires when that value
 * differs. Render sizes the scroll content from sizePerItem and draws selected items in a
 * highlight style. It overlays a bottom image and text through the game renderer and reports
 * mouseover only for items at least partly in view. MemorizeSelectionStates and
 * RecallSelectionStates carry positive states over a rebuild of the item list, matched by item
 * equality.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenmevel.Universal;
using Zenmevel.HotM.ExternalVis;

public class ZenmevelButtonSpinnerSet<ItemType> : AbstractZenmevelControl
{
    private List<ItemType> items = new List<ItemType>();
    /// <summary>
    /// Index-aligned with items, so every method that changes items changes this list in step. A
    /// value above 0 marks a selected item and is whatever the click delegate last returned.
    /// </summary>
    private List<int> selectionStates = new List<int>();
    public bool SuppressHighlightStyleForSelectedItems = false;
    /// <summary>
    /// While either dimension is 0, Render gives the scroll content a nominal height of 10 before
    /// clamping it to the visible height.
    /// </summary>
    private ZenmevelSize sizePerItem = ZenmevelSize.Create( 0, 0 );
    private Rect scrollViewRect;
    private Vector2 scrollPosition;
    public bool AlwaysShowScrollbar = false;
    private ZenmevelButtonSpinnerClickDelegate<ItemType> itemClickedDelegate = null;
    private ZenmevelButtonSpinnerOnChangeDelegate<ItemType> onChangeDelegate = null;
    private ZenmevelButtonSpinnerSetItemToGUIContentDelegate<ItemType> itemToGUIContentDelegate = null;
    private ZenmevelButtonSetItemMouseoverDelegate<ItemType> itemMouseoverDelegate = null;
    /// <summary>
    /// Created on first use and keyed by the item's equality and hash, so only items with
    /// consistent Equals and GetHashCode are found again after a rebuild.
    /// </summary>
    private Dictionary<ItemType, int> rememberedSelectionStates;
    
    /**
     *
     * When setting a new item, also set its selection state by default!
     */
    public void SetItems(IEnumerable<ItemType> Items)
    {
        this.items.Clear();
        this.selectionStates.Clear();
        if (Items != null)
        {
            this.items.AddRange(Items);
            // The states were just cleared, so this pads with one 0 per item and every item passed
            // in starts unselected.
            while (this.selectionStates.Count < this.items.Count)
                this.selectionStates.Add(0);
        }
    }

    public void MemorizeSelectionStates()
    {
        if (this.rememberedSelectionStates == null)
            this.rememberedSelectionStates = new Dictionary<ItemType, int>();
        else
            this.rememberedSelectionStates.Clear();
        // Only positive states are stored, so Recall leaves any item that was unselected at its
        // current value.
        for (int i = 0; i < this.selectionStates.Count; i++)
        {
            if (this.selectionStates[i] > 0)
                this.rememberedSelectionStates[this.items[i]] = this.selectionStates[i];
        }
    }

    public void RecallSelectionStates()
    {
        if (this.rememberedSelectionStates == null)
            return;
        // Items missing from the dictionary keep their current state, which is 0 right after
        // SetItems. The dictionary is not cleared here, so one memorized set can be recalled
        // again.
        for (int i = 0; i < this.items.Count; i++)
        {
            if (this.rememberedSelectionStates.ContainsKey(this.items[i]))
                this.selectionStates[i] = this.rememberedSelectionStates[this.items[i]];
        }
    }

    /**
     *
     *
     * Generally you don't want to be adding selected items, you want to be SETTING them.. which makes a lot more sense when
     * you consider how our controls are generally refreshed *from scratch* each time.
     */
    public void AddSelectedItem(ItemType NewSelectedItem, int NewValue)
    {
        // Every matching entry is set, duplicates included, and null matches null. An item that is
        // not present is not added, so nothing changes.
        for (int i = 0; i < this.items.Count; i++)
            if( ( this.items[i] == null && NewSelectedItem == null ) || 
                 ( this.items[i] != null && NewSelectedItem != null && this.items[i].Equals( NewSelectedItem ) ) )
                this.selectionStates[i] = NewValue;
    }

    public void ClearSelection()
    {
        for (int i = 0; i < this.items.Count; i++)
            this.selectionStates[i] = 0;
    }

    public List<ItemType> GetItems() { return this.items; }

    public void ClearItems()
    {
        this.items.Clear();
        this.selectionStates.Clear();
    }

    public void AddItem(ItemType Item)
    {
        this.items.Add(Item);
        this.selectionStates.Add(0);
    }

    public ItemType GetFirstSelectedItemOrNull()
    {
        for (int i = 0; i < this.items.Count; i++)
            if (this.selectionStates[i] > 0)
                return this.items[i];
        // For value types the default can equal a real item, so a returned default does not prove
        // that nothing is selected.
        return default( ItemType );
    }
    public int SelectedItemCount
    {
        get
        {
            int toReturn = 0;
            for (int i = 0; i < this.items.Count; i++)
                if (this.selectionStates[i] > 0)
                    toReturn++;
            return toReturn;
        }
    }

    /// <summary>
    /// A lazy iterator, so it reads the states when it is enumerated, not when it is called.
    /// </summary>
    public IEnumerable<Pair<ItemType, int>> GetSelectedItems()
    {
        for (int i = 0; i < this.items.Count; i++)
        {
            if (this.selectionStates[i] > 0)
                yield return Pair<ItemType, int>.Create(this.items[i], this.selectionStates[i]);
        }
    }
    public int TotalItemCount
    {
        get { return this.items.Count; }
    }
    public void SetSizePerItem(ZenmevelSize SizePerItem)
    {
        this.sizePerItem = SizePerItem;
    }

    public void SetItemClickedDelegate(ZenmevelButtonSpinnerClickDelegate<ItemType> NewItemClickedDelegate)
    {
        this.itemClickedDelegate = NewItemClickedDelegate;
    }
    public void SetOnChangeDelegate(ZenmevelButtonSpinnerOnChangeDelegate<ItemType> NewOnChangeDelegate)
    {
        this.onChangeDelegate = NewOnChangeDelegate;
    }

    public void SetItemToGUIContentDelegate(ZenmevelButtonSpinnerSetItemToGUIContentDelegate<ItemType> NewItemToGUIContentDelegate)
    {
        this.itemToGUIContentDelegate = NewItemToGUIContentDelegate;
    }

    public void SetItemMouseoverDelegate(ZenmevelButtonSetItemMouseoverDelegate<ItemType> NewItemMouseoverDelegate)
    {
        this.itemMouseoverDelegate = NewItemMouseoverDelegate;
    }

    public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
        Rect actualLocation = this.GetBounds(ParentBounds);


        this.scrollViewRect.width = this.childBounds.width - 20;//20 for scroll bar
        if (this.sizePerItem.Width > 0 && this.sizePerItem.Height > 0)
        {
            // Example: a content width of 280 with 64-pixel items fits 4 per row, so 10 items need
            // ceil(10/4) = 3 rows, or three times the item height.
            float perRow = Mathf.Floor(this.scrollViewRect.width / (float)this.sizePerItem.Width);
            int totalHeight = Mathf.CeilToInt(((float)this.items.Count) / ((float)perRow));
            this.scrollViewRect.height = (float)(this.sizePerItem.Height * totalHeight);
        }
        else
            this.scrollViewRect.height = 10;//just something type deal
        if (this.scrollViewRect.height < actualLocation.height)
            this.scrollViewRect.height = actualLocation.height;

        this.scrollPosition = GUI.BeginScrollView(actualLocation, this.scrollPosition, this.scrollViewRect, false, this.AlwaysShowScrollbar);

        float maxWidth = actualLocation.width - 20f;
        float left = 0;
        float top = 0;
        // Counts in step with j, since it is incremented once at the end of each iteration, and
        // indexes selectionStates.
        int i = 0;
        bool highlighted = false;
        GUIStyle highlightStyle = GUI.skin.customStyles[8];//  155 blue, 175 light blue, 176 pink red, 177 red
        Color highlightColor = ColorMath.Yellow;

        // The visible part of the content in scroll-view coordinates, used to skip mouseover for
        // rows that are scrolled out of view.
        Rect viewableScrollArea = new Rect(this.scrollPosition.x, this.scrollPosition.y, actualLocation.width, actualLocation.height);

        for (int j = 0; j < this.items.Count; j++)
        {
            ItemType item = items[j];
            ZenmevelGUIContent content;
            // Without a content delegate the label is the item's ToString; the delegate also
            // receives the current state, so it can vary the content by selection.
            if (this.itemToGUIContentDelegate == null)
                content = ZenmevelGUIContent.GetNextFree(item.ToString());
            else
                content = itemToGUIContentDelegate(item, this.selectionStates[i]);
            highlighted = this.selectionStates[i] > 0;
                Rect pos = new Rect(left, top, this.sizePerItem.Width, this.sizePerItem.Height);
            bool clicked;
            if ( highlighted && this.SuppressHighlightStyleForSelectedItems == false ) {
                clicked = GUI.Button(pos, "", highlightStyle);
            }
            else
                clicked = GUI.Button(pos, "");

            if (clicked && this.IsEnabled)
            {
                int initialSelectionState = this.selectionStates[i];

                // The click delegate returns the new state, given the old one and the kind of
                // click from the mouse input.
                this.selectionStates[i] = this.itemClickedDelegate(item, this.selectionStates[i], ZenmevelMouseInput.NonGUIInstance.ForGUI_GetClickType());

                // Added a call to delegate row that allows an FWS area, window or control to perform an action when a change is made in this class
                if (initialSelectionState != this.selectionStates[i] && this.onChangeDelegate != null)
                {
                    this.onChangeDelegate(item, this.selectionStates[i]);
                }
            }
            // Images and text go through the game renderer, and only on the pass the game flags as
            // the last OnGUI call before the real repaint.
            if ( content.BottomImage != null && Game.IsLastOnGUICallBeforeActualRepaint)
            {
                // Centres the image in the cell: a 64-wide cell with a 32-wide image starts it 16
                // pixels in.
                float contentOffsetX = pos.x + ( ( pos.width - content.BottomImage.width ) / 2f );
                float contentOffsetY = pos.y + ( ( pos.height - content.BottomImage.height ) / 2f );
                Game.Instance.renderer.DrawGUITexture(content.BottomImage, contentOffsetX, contentOffsetY);
                // Not spending (wasting) time draw the MiddleImage and TopImage;  They are intended for things like dashboard pips.
            }

            if ( content.Text != null && content.Text != "")
            {
                ZenmevelGUIManager.Instance.DrawTextViaRenderer(pos, content.Text, FontType.LightNormal, true, true, ((highlighted && this.SuppressHighlightStyleForSelectedItems == false) ? highlightColor : ColorMath.White));
            }

            // increment for next pass
            left += this.sizePerItem.Width;
            // Wraps when the next cell would pass maxWidth: with 64-pixel cells and a maxWidth of
            // 200, left reaches 192 after three cells, and since 192 + 64 > 200 the fourth goes to
            // a new row.
            if( ( left + this.sizePerItem.Width ) > maxWidth )
            {
                left = 0;
                top += this.sizePerItem.Height;
            }
            i++;
            if ( this.itemMouseoverDelegate != null )
            {
                // An item counts as visible if either its top-left or its bottom-right corner is
                // inside the view, so rows that are only partly shown still get mouseover.
                Vector2 topLeftCornerToTest = new Vector2( pos.xMin, pos.yMin );
                Vector2 bottomRightCornerToTest = new Vector2( pos.xMax, pos.yMax );
                if( viewableScrollArea.Contains( topLeftCornerToTest )
                    || viewableScrollArea.Contains( bottomRightCornerToTest ) )
                {
                    // Moves the cell from content coordinates into the space of
                    // MousePositionFromTopLeft. The second Contains check keeps clipped parts of
                    // the cell outside the control from firing.
                    pos.x += ( actualLocation.x - this.scrollPosition.x );
                    pos.y += ( actualLocation.y - this.scrollPosition.y );
                    if (pos.Contains(MousePositionFromTopLeft) && actualLocation.Contains(MousePositionFromTopLeft))
                    {
                        this.itemMouseoverDelegate.Invoke(item);
                    }
                }
            }
        }
        GUI.EndScrollView();
    }

    /**
     *
     * Returns the current value of an item... only relevant when that item is selected.
     */
    public int GetCurrentValueOf(ItemType Item)
    {
        // Uses the same null-aware equality as AddSelectedItem and returns the first match. An
        // absent item gives 0, the same as an unselected one.
        for (int i = 0; i < this.items.Count; i++)
        {
            ItemType item = this.items[i];
            if (item == null && Item == null)
                return this.selectionStates[i];
            else if (item != null && Item != null && item.Equals(Item))
                return this.selectionStates[i];
        }
        return 0;
    }
}
