/*
 * Draws three immediate-mode controls on top of AbstractZenmevelControl: a generic single-select
 * dropdown, a text box and a checkbox toggle. All of them are redrawn every GUI pass and share
 * state through ZenmevelGUIManager.Instance: ExpandedDropdown names the one open dropdown, and
 * ActiveTextbox names the one control that currently edits text. The dropdown's Render stores its
 * on-screen bounds and the mouse position. RenderPopupContent reads those to size and place the
 * list. RenderActualPopupContent then draws the rows inside the bounds it computed, so the three
 * must run in that order. Selection changes are queued through SetClickDelegateToBeCalled rather
 * than called directly, while the text box and toggle call their change delegates at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds an item list and a selected index. Each item is shown through itemDelegate, which may
/// return a Texture2D, a GameImage array or a string; content of any other type gets a clickable
/// area but nothing drawn. Without a delegate, ToString of the item is shown.
/// </summary>
public class ZenmevelSingleSelectDropdown<ItemType> : AbstractZenmevelControl
{
    private List<ItemType> items = new List<ItemType>();

    /// <summary>
    /// Extra pixels added to the popup width, on top of the fixed 20 added in RenderPopupContent.
    /// </summary>
    public int AmountToAddToPopupWidth = 0;
    
    /// <summary>
    /// -1 means no selection. SetSelectedItemByIndex can leave this outside the list, so readers
    /// also check it against items.Count.
    /// </summary>
    private int selectedIndex = -1;
    /// <summary>
    /// Stays -1 until SetHeightPerItem is called. Row heights and the popup height are multiples of
    /// it, so set it before the popup opens.
    /// </summary>
    private int heightPerItem = -1;

    private bool autoSizesWidthToItems = false;

    /// <summary>
    /// Only read by SetItems, so set it before calling SetItems for it to take effect.
    /// </summary>
    public bool AutoSizesToItems
    {
        get
        {
            return this.autoSizesWidthToItems;
        }
        set
        {
            this.autoSizesWidthToItems = value;
        }
    }

    private ZenmevelSingleSelectSelectionChangedDelegate<ItemType> selectionChangedDelegate = null;
    /// <summary>
    /// Called with the item and a flag: false when measuring or drawing the closed control, true
    /// for popup rows and filter matching.
    /// </summary>
    private ZenmevelSingleSelectItemDelegate<ItemType> itemDelegate = null;
    private ZenmevelSingleSelectItemMouseoverDelegate<ItemType> itemMouseoverDelegate = null;

    /// <summary>
    /// Control bounds shifted by the parent's scroll offset, so the popup is placed where the
    /// control actually appears on screen.
    /// </summary>
    private Rect lastAbsBounds;
    /// <summary>
    /// Saved in Render and reused in RenderActualPopupContent, which receives no mouse position of
    /// its own.
    /// </summary>
    private Vector3 lastMousePositionFromTopLeft;

    /// <summary>
    /// Scroll-view content size: the popup width minus 20, and the full list height.
    /// </summary>
    private Rect scrollViewRect;
    /// <summary>
    /// Kept between frames so the list keeps its scroll offset while it stays open.
    /// </summary>
    private Vector2 scrollPosition;

    //flag this on if you always want to throw in a null selection at the bottom of the list of items, so the user can clear their selection
    public bool IncludeClearingButtonInDropdown = false;

    public bool AllowTextFiltering = false;

    /// <summary>
    /// Applied only when drawing Texture2D content; GameImage arrays and text ignore these offsets.
    /// </summary>
    public int InternalContentDrawingOffsetX = 0;
    public int InternalContentDrawingOffsetY = 0;

    /// <summary>
    /// Keyed by position in the full, unfiltered item list, and only applied to string content.
    /// </summary>
    public Dictionary<int, Color> ItemTextColors = null;

    public int DropdownWindowID;

    /// <summary>
    /// Unclipped height of every visible row plus the clear row. It is computed in
    /// RenderPopupContent and used as the scroll content height.
    /// </summary>
    private int maxPossibleHeight;
    
    public ZenmevelSingleSelectDropdown()
    {
        // Reserves a window ID in the top tier once, at construction.
        this.DropdownWindowID = ZenmevelGUIManager.GetNextWindowIDForTier(WindowOrderTier.Top);
    }

    /// <summary>
    /// Replaces the list and always resets the selection to none; a null argument leaves the list
    /// empty. With auto-sizing on, it takes the largest width and the largest height independently,
    /// which can come from different items. Example: a 40x20 texture and a string measuring 90x16
    /// give a 90x20 control.
    /// </summary>
    public void SetItems(IEnumerable<ItemType> Items)
    {
        this.items.Clear();
        if (Items != null)
            this.items.AddRange(Items);
        this.selectedIndex = -1;
        if (this.AutoSizesToItems)
        {

            Vector2 measurement;
            object content;
            float maxWidth = 0f;
            float maxHeight = 0f;
            foreach (ItemType item in items)
            {
                if (this.itemDelegate != null)
                    content = this.itemDelegate(item, false);
                else if (object.ReferenceEquals(item, null))
                    content = null;
                else
                    content = item.ToString();
                if (content != null)
                {
                    if (content is Texture2D)
                    {
                        Texture2D contentAsTexture = (Texture2D)content;
                        if (maxWidth < contentAsTexture.width)
                            maxWidth = contentAsTexture.width;
                        if (maxHeight < contentAsTexture.height)
                            maxHeight = contentAsTexture.height;
                    }
                    else if (content is GameImage[])
                    {
                        GameImage[] contentAsIcons = (GameImage[])content;
                        // Treats the icons as equal width. Example: three icons whose first
                        // texture is 16 wide measure 48. If the array is empty or its first
                        // texture is null, the item is skipped.
                        if (contentAsIcons.Length > 0 && contentAsIcons[0].Texture != null)
                        {
                            float measureWidth = contentAsIcons[0].Texture.width * contentAsIcons.Length;
                            float measureHeight = contentAsIcons[0].Texture.height;
                            if (maxWidth < measureWidth)
                                maxWidth = measureWidth;
                            if (maxHeight < measureHeight)
                                maxHeight = measureHeight;
                        }
                    }
                    else if (content is string)
                    {
                        measurement = Game.Instance.renderer.MeasureButtonText(content.ToString());
                        if (maxWidth < measurement.x)
                            maxWidth = measurement.x;
                        if (maxHeight < measurement.y)
                            maxHeight = measurement.y;
                    }
                }
            }
            // If no item produced measurable content, both dimensions become 0.
            this.SetWidth(maxWidth);
            this.SetHeight(maxHeight);
        }
    }

    /// <summary>
    /// Returns the live internal list. Editing it directly skips the selection reset and the
    /// auto-sizing done by SetItems.
    /// </summary>
    public List<ItemType> GetItems()
    {
        return this.items;
    }

    /// <summary>
    /// Uses equality lookup, so with duplicate items the first match is selected; an item not in
    /// the list clears the selection.
    /// </summary>
    public void SetSelectedItem(ItemType NewSelectedItem)
    {
        if (this.items.Contains(NewSelectedItem))
            this.selectedIndex = this.items.IndexOf(NewSelectedItem);
        else
            this.selectedIndex = -1;
    }

    /// <summary>
    /// No range check is done. An out-of-range index reads as no selection in GetSelectedItem and
    /// Render, yet HasSelectedItem still returns true.
    /// </summary>
    public void SetSelectedItemByIndex(int NewIndex)
    {
        this.selectedIndex = NewIndex;
    }

    public void SetSelectedItemToRandom()
    {
        // On an empty list, the current selection is left as it was.
        if (this.items.Count == 0)
            return;
        this.selectedIndex = Configuration.NonSimRandom.Next(0, this.items.Count);
    }

    public void SetSelectionToFirstItemIfCurrentlyNull()
    {
        if (this.selectedIndex == -1 && this.items.Count > 0)
            this.selectedIndex = 0;
    }

    public void ClearSelectedItem()
    {
        this.selectedIndex = -1;
    }

    /// <summary>
    /// Returns default for no selection or an out-of-range index. For reference types, that cannot
    /// be told apart from a selected null item.
    /// </summary>
    public ItemType GetSelectedItem()
    {
        if (this.selectedIndex == -1 || this.selectedIndex >= this.items.Count)
            return default(ItemType);
        return this.items[this.selectedIndex];
    }

    public int GetIndexOfSelection()
    {
        return this.selectedIndex;
    }

    /// <summary>
    /// Only compares against -1 and does not check the index against the list size.
    /// </summary>
    public bool HasSelectedItem()
    {
        return this.selectedIndex != -1;
    }

    public void SetHeightPerItem(int HeightPerItem)
    {
        this.heightPerItem = HeightPerItem;
    }

    public void SetSelectionChangedDelegate(ZenmevelSingleSelectSelectionChangedDelegate<ItemType> NewSelectionChangedDelegate)
    {
        this.selectionChangedDelegate = NewSelectionChangedDelegate;
    }

    public void SetItemDelegate(ZenmevelSingleSelectItemDelegate<ItemType> NewItemDelegate)
    {
        this.itemDelegate = NewItemDelegate;
    }

    public void SetItemMouseoverDelegate(ZenmevelSingleSelectItemMouseoverDelegate<ItemType> NewItemMouseoverDelegate)
    {
        this.itemMouseoverDelegate = NewItemMouseoverDelegate;
    }
    
    /// <summary>
    /// Draws the closed control and toggles expansion when it is clicked. It also records the
    /// bounds and mouse position that the popup methods read later in the same pass.
    /// </summary>
    public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
        Rect bounds = this.GetBounds( ParentBounds );
        Rect absBounds = bounds;
        this.lastAbsBounds = absBounds;
        this.lastAbsBounds.x -= EffectiveScrollPosition.x;
        this.lastAbsBounds.y -= EffectiveScrollPosition.y;
        this.lastMousePositionFromTopLeft = MousePositionFromTopLeft;
        object content = null;
        Texture2D selectedTexture = null;
        GameImage[] selectedIcons = null;
        // No valid selection shows the localized "none selected" text instead of an item.
        if ( this.selectedIndex == -1 || this.selectedIndex >= this.items.Count )
            content = Language.NoneSelected;
        else if (this.itemDelegate == null)
            content = this.items[this.selectedIndex].ToString();
        else
        {
            content = this.itemDelegate(this.items[this.selectedIndex], false);
            if (content is Texture2D)
                selectedTexture = (Texture2D)content;
            else if (content is GameImage[])
                selectedIcons = (GameImage[])content;
        }

        
        
        
        bool doesTriggerTextbox;
        
        // Normally the control is an invisible styled button, and a click on it opens or closes
        // the list. With filtering on and this dropdown expanded, the same area becomes a text
        // field for the filter.
        if (!AllowTextFiltering || ZenmevelGUIManager.Instance.ExpandedDropdown != this)
        {
            doesTriggerTextbox = GUI.Button(bounds, "", GUI.skin.customStyles[9]);
            if (!doesTriggerTextbox)
            {
                // In button mode, this control gives up the active-textbox role on any pass where
                // it was not clicked.
                if (ZenmevelGUIManager.Instance.ActiveTextbox == this)
                    ZenmevelGUIManager.Instance.ActiveTextbox = null;
            }
        }
        else
        {
            // Blanked so that the selected item's label is not drawn over the filter field.
            content = "";
            doesTriggerTextbox = false;
            // A mouse-down inside the field while expanded counts as a trigger, and because this
            // dropdown is expanded, that trigger closes it.
            if (bounds.Contains(MousePositionFromTopLeft) && Event.current.isMouse && Event.current.type == EventType.MouseDown)
            {
                doesTriggerTextbox = true;
            }
            else if (ZenmevelGUIManager.Instance.ActiveTextbox == this)
            {
                // The name lets FocusControl target this field. The name is static and shared,
                // which relies on only one control being the active textbox.
                GUI.SetNextControlName(TextFiltering_CurrentActiveTextboxName);
                string PreviousContent = this.TextFiltering_Content;
                string NewContent = GUI.TextField(bounds, this.TextFiltering_Content);
                // Focus is applied after the field exists in this pass, then cleared so it happens
                // only once.
                if (ShouldSetTexboxFocusOnNextRender)
                {
                    GUI.FocusControl(TextFiltering_CurrentActiveTextboxName);
                    ShouldSetTexboxFocusOnNextRender = false;
                }
                if (TextFiltering_SetCursorToEndOfControlOnNextNumberOfRenders > 0)
                {
                    TextEditor Editor = (TextEditor)GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl);
                    if (Editor != null)
                    {
                        Editor.MoveTextEnd();
                    }
                    TextFiltering_SetCursorToEndOfControlOnNextNumberOfRenders--;
                }
                if (this.IsEnabled)
                {
                    // A value of 0 or below means no limit. Otherwise an edit reaching the limit
                    // is rejected whole, so the longest accepted text is one shorter than the
                    // limit.
                    if (this.TextFiltering_MaxTextLength <= 0 || NewContent.Length < this.TextFiltering_MaxTextLength)
                        this.TextFiltering_Content = NewContent;
                }
            }
        }

        // A disabled dropdown never opens or closes from a click.
        doesTriggerTextbox = this.IsEnabled && doesTriggerTextbox;
        if(doesTriggerTextbox)
        {
            //we need to check the last time set because using popups steals focus and messes this up
            if (ZenmevelGUIManager.Instance.ExpandedDropdown == this || (DateTime.Now -  ZenmevelGUIManager.Instance.LastDropdownExpandedChangedTime).TotalMilliseconds < 200)
            {
                ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
            }
            else
            {
                ZenmevelGUIManager.Instance.ExpandedDropdown = this;
                // The time is recorded so the 200 ms window above also covers the frames right
                // after opening.
                ZenmevelGUIManager.Instance.LastDropdownExpandedChangedTime = DateTime.Now;
                // The filtering dropdown takes the active-textbox role, so its next render shows
                // the text field.
                if (this.AllowTextFiltering)
                    this.TextFiltering_SetAsActiveTextbox();
            }
        }
        if (content is string)
        {
            Color textColor = ColorMath.White;
            // Looked up by selectedIndex, so an entry keyed -1 would colour the "none selected"
            // text.
            if (this.ItemTextColors != null && this.ItemTextColors.ContainsKey(this.selectedIndex))
                textColor = this.ItemTextColors[this.selectedIndex];
            ZenmevelGUIManager.Instance.DrawTextViaRenderer(bounds, content.ToString(), FontType.LightNormalNowrap, true, true, textColor);
        }
        // Textures and icons are drawn only on the last OnGUI call before the repaint, while text
        // goes through DrawTextViaRenderer on every call.
        if (Game.IsLastOnGUICallBeforeActualRepaint)
        {
            if (selectedTexture != null)
                Game.Instance.renderer.DrawGUITexture(selectedTexture, bounds.xMin + 2 + this.InternalContentDrawingOffsetX, bounds.yMin + 2 + this.InternalContentDrawingOffsetY);
            else if (selectedIcons != null)
            {
                // Icons are laid left to right, each advancing by its texture width. An icon with
                // a null texture is drawn but does not advance the position.
                float nextX = bounds.xMin + 2;
                foreach (GameImage icon in selectedIcons)
                {
                    Game.Instance.renderer.DrawGUIImage(icon, nextX, bounds.yMin + 2);
                    if (icon.Texture != null)
                        nextX += icon.Texture.width;
                }
            }
        }

        // The mouseover delegate receives the selected item only while the closed control is
        // hovered and the selection index is valid.
        if (this.TryMouseoverEvent(bounds, MousePositionFromTopLeft))
        {
            if (this.itemMouseoverDelegate != null && bounds.Contains(MousePositionFromTopLeft) && this.selectedIndex > -1 && this.selectedIndex < this.items.Count)
                this.itemMouseoverDelegate(this.items[this.selectedIndex]);
        }
    }


    /// <summary>
    /// Screen-space rectangle of the item list, set by RenderPopupContent.
    /// </summary>
    private Rect popupBounds;
    /// <summary>
    /// The popup rectangle grown by a 6 px border on every side. It is published to the manager and
    /// used to turn rows into screen coordinates for hover tests.
    /// </summary>
    private Rect windowBoxBounds;

    public override Rect GetLastPopupContentBounds()
    {
        return this.popupBounds;
    }
    /// <summary>
    /// Counts the rows that pass the filter, sizes the popup to fit them and places it below or
    /// above the control within the screen.
    /// </summary>
    public override void RenderPopupContent()
    {
        // Gap kept between the control and the popup, and between the popup and the screen edges.
        int edgeBufferToNotPutInBorderCollisionPoints = 12;
        int numItemsToShow;
        if (!AllowTextFiltering)
            numItemsToShow = this.items.Count;
        else
        {
            numItemsToShow = 0;
            foreach (ItemType item in this.items)
            {
                object content = null;
                if (this.itemDelegate == null)
                    content = item.ToString();
                else
                {
                    content = this.itemDelegate(item, true);
                }
                
                    
                // A case-insensitive substring match against the ToString of the row's content.
                // Example: the filter "ir" keeps "Fire" and "Iron". With an empty filter, every
                // item counts, null content included.
                if (AllowTextFiltering && TextFiltering_Content.Length > 0 && content != null && content.ToString().ToLower().Contains(TextFiltering_Content.ToLower()))
                {
                    //we're filtering, and have a filter, and matched it, so count it
                }
                else if (AllowTextFiltering && TextFiltering_Content.Length > 0)
                    continue;

                numItemsToShow++;
            }
        }
        // Example: with heightPerItem 24, five matching items and the clear row, the height is
        // 144.
        this.maxPossibleHeight = (this.heightPerItem * numItemsToShow) + (IncludeClearingButtonInDropdown ? this.heightPerItem : 0);
        this.popupBounds = this.lastAbsBounds;
        this.popupBounds.height = this.maxPossibleHeight;
        // The extra 20 px makes room for the scrollbar and matches the 20 subtracted from the
        // content width when drawing.
        this.popupBounds.width += 20 + AmountToAddToPopupWidth;



        //Try to keep it within the screen bounds
        if (this.popupBounds.height > Game.Instance.ActualHeight - 30)
        {
            this.popupBounds.height = Game.Instance.ActualHeight - 30;
        }
        //putting the dropdown underneath it first, since we tend to work from the top of the screen down, at least a bit
        int spaceUnderneath = Game.Instance.ActualHeight - ((int)lastAbsBounds.yMax + edgeBufferToNotPutInBorderCollisionPoints);
        int spaceOnTop = (int)lastAbsBounds.yMin - edgeBufferToNotPutInBorderCollisionPoints;

        //if it fits underneath, that's great, put it there!
        if (this.popupBounds.height < spaceUnderneath)
        {
            popupBounds.y = lastAbsBounds.yMax + edgeBufferToNotPutInBorderCollisionPoints;
        }
        //otherwise, if it fits on the top, do that
        else if (this.popupBounds.height < spaceOnTop)
        {
            popupBounds.y = lastAbsBounds.yMin - edgeBufferToNotPutInBorderCollisionPoints - popupBounds.height;
        }
        //otherwise, you're going to get a scrolling region no matter what, so just use all the space in whichever side is bigger
        else if (spaceUnderneath > spaceOnTop)
        {
            popupBounds.y = lastAbsBounds.yMax + edgeBufferToNotPutInBorderCollisionPoints;
            popupBounds.height = Game.Instance.ActualHeight - edgeBufferToNotPutInBorderCollisionPoints - popupBounds.yMin;
        }
        else
        {
            popupBounds.y = edgeBufferToNotPutInBorderCollisionPoints;
            popupBounds.height = lastAbsBounds.yMin - edgeBufferToNotPutInBorderCollisionPoints;
        }

        //and nudge it to the left a bit if it's too far to the right
        if (this.popupBounds.xMax > Game.Instance.ActualWidth)
        {
            // Moves the popup left so its right edge lines up with the screen's right edge.
            this.popupBounds.x = Game.Instance.ActualWidth - this.popupBounds.width;
        }

        // A value of -1 means no limit. Otherwise the height is trimmed so the bottom ends at that
        // y.
        if (this.RestrictExpandedDropdownToBeAboveThisY != -1)
        {
            if (this.popupBounds.yMax > this.RestrictExpandedDropdownToBeAboveThisY)
            {
                this.popupBounds.height = this.RestrictExpandedDropdownToBeAboveThisY - this.popupBounds.y;
            }
        }

        this.windowBoxBounds = new Rect(this.popupBounds.x - 6, this.popupBounds.y - 6, this.popupBounds.width + 12, this.popupBounds.height + 12);
        ZenmevelGUIManager.Instance.ExpandedDropdownWindowBounds = this.windowBoxBounds;
    }

    /// <summary>
    /// Draws the rows in scroll-view coordinates starting at y 0. WindowLeftX and WindowTopY give
    /// the window's origin.
    /// </summary>
    public override void RenderActualPopupContent(int WindowLeftX, int WindowTopY)
    {
        this.scrollViewRect.width = this.popupBounds.width - 20;
        this.scrollViewRect.height = this.maxPossibleHeight;
        // The content is at least as tall as the viewport, so a short list never scrolls.
        if (this.scrollViewRect.height < this.popupBounds.height)
            this.scrollViewRect.height = this.popupBounds.height;
        
        // The +6 offset skips the border that windowBoxBounds added.
        Rect popupContentBounds = new Rect(WindowLeftX + 6, WindowTopY + 6, this.popupBounds.width, this.popupBounds.height);
        this.scrollPosition = GUI.BeginScrollView(popupContentBounds, this.scrollPosition, this.scrollViewRect, false, false);
        popupContentBounds.width -= 20;
        
        float startingY = 0;
        object content;
        Texture2D iconTexture = null;
        GameImage[] iconImages = null;
        Rect smallBounds;
        Vector2 topLeft;
        Vector2 bottomRight;
        // The visible slice of the scroll content, in content coordinates; it is used to skip
        // hover tests for rows scrolled out of view.
        Rect viewableArea = new Rect(this.scrollPosition.x, this.scrollPosition.y, popupContentBounds.width, popupContentBounds.height);
        // The clear row sits first at y 0 and pushes every item row down by one row height.
        if (IncludeClearingButtonInDropdown)
        {
            smallBounds = new Rect(0, startingY, popupContentBounds.width, heightPerItem);
            // Passes default as the new value and the previous selection as the old value. Setting
            // ExpandedDropdown to null closes the popup.
            if (GUI.Button(smallBounds, "", GUI.skin.customStyles[0]))
            {
                ItemType oldValue = this.GetSelectedItem();
                this.ClearSelectedItem();
                if (selectionChangedDelegate != null)
                    ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled(selectionChangedDelegate, default(ItemType), oldValue);
                ZenmevelGUIManager.Instance.ExpandedDropdown = null;
            }
            ZenmevelGUIManager.Instance.DrawTextViaRenderer(smallBounds, Language.Current.GetValue("ClearSelection"), FontType.LightNormalNowrap, true, true);
            startingY += smallBounds.height;
        }

        // Counts every item, filtered-out ones included, so ItemTextColors keys refer to positions
        // in the full list.
        int itemIndex = -1;
        foreach (ItemType item in items)
        {
            content = null;
            iconTexture = null;
            iconImages = null;
            itemIndex++;
            if (this.itemDelegate == null)
                content = item.ToString();
            else
            {
                content = this.itemDelegate(item, true);
                if (content is Texture2D)
                    iconTexture = (Texture2D)content;
                else if (content is GameImage[])
                    iconImages = (GameImage[])content;
            }
            // This must use the same test as the count in RenderPopupContent. A null result from
            // itemDelegate counts as not matching the filter.
            if (AllowTextFiltering && TextFiltering_Content.Length > 0 && (content == null || !content.ToString().ToLower().Contains(TextFiltering_Content.ToLower())))
                continue;



            // Only rows that pass the filter reach this point and advance startingY, so rows stack
            // with no gaps.
            smallBounds = new Rect(0, startingY, popupContentBounds.width, heightPerItem);
            if (GUI.Button(smallBounds, "", GUI.skin.customStyles[0]))
            {
                ItemType oldValue = this.GetSelectedItem();
                // The selection is set by equality lookup, so clicking one of several equal items
                // selects the first of them.
                this.SetSelectedItem(item);
                if (selectionChangedDelegate != null)
                    ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled(selectionChangedDelegate, item, oldValue);
                ZenmevelGUIManager.Instance.ExpandedDropdown = null;
            }
            if (Game.IsLastOnGUICallBeforeActualRepaint)
            {
                if (iconTexture != null)
                    Game.Instance.renderer.DrawGUITexture(iconTexture, smallBounds.xMin + 2 + this.InternalContentDrawingOffsetX, smallBounds.yMin + 2 + this.InternalContentDrawingOffsetY);
                else if (iconImages != null)
                {
                    float nextX = smallBounds.xMin + 2;
                    foreach (GameImage icon in iconImages)
                    {
                        Game.Instance.renderer.DrawGUIImage(icon, nextX, smallBounds.yMin + 2);
                        if (icon.Texture != null)
                            nextX += icon.Texture.width;
                    }
                }
            }
            if (content is string)
            {
                Color textColor = ColorMath.White;
                if (this.ItemTextColors != null && this.ItemTextColors.ContainsKey(itemIndex))
                    textColor = this.ItemTextColors[itemIndex];
                ZenmevelGUIManager.Instance.DrawTextViaRenderer(smallBounds, content.ToString(), FontType.LightNormalNowrap, true, true, textColor);
            }
            startingY += smallBounds.height;
            
            if (this.itemMouseoverDelegate != null)
            {
                topLeft = new Vector2(smallBounds.xMin, smallBounds.yMin);
                bottomRight = new Vector2(smallBounds.xMax, smallBounds.yMax);
                // A row is tested when either corner lies in the visible slice. It is then moved
                // into screen coordinates by adding the window position and subtracting the scroll
                // offset.
                if (viewableArea.Contains(topLeft) || viewableArea.Contains(bottomRight))
                {
                    smallBounds.x += this.windowBoxBounds.x - this.scrollPosition.x;
                    smallBounds.y += this.windowBoxBounds.y - this.scrollPosition.y;
                    // Requiring the mouse inside the popup window too keeps rows that are partly
                    // scrolled out from firing for a mouse outside the window.
                    if (smallBounds.Contains(this.lastMousePositionFromTopLeft)
                        && this.windowBoxBounds.Contains(this.lastMousePositionFromTopLeft))
                    {
                        this.itemMouseoverDelegate(item);
                    }
                }
            }
        }
        GUI.EndScrollView();
    }

    #region Text Filtering

    private void TextFiltering_SetText(string NewText)
    {
        this.TextFiltering_Content = NewText;
    }

    private string TextFiltering_GetText()
    {
        return this.TextFiltering_Content;
    }

    /// <summary>
    /// Refuses while a different dropdown is expanded. Otherwise it takes the active-textbox role
    /// and asks for focus on the next render.
    /// </summary>
    private void TextFiltering_SetAsActiveTextbox()
    {
        if (ZenmevelGUIManager.Instance.ActiveTextbox == this)
            return;
        if (ZenmevelGUIManager.Instance.ExpandedDropdown != null && ZenmevelGUIManager.Instance.ExpandedDropdown != this)
            return;
        ZenmevelGUIManager.Instance.ActiveTextbox = this;
        this.ShouldSetTexboxFocusOnNextRender = true;
    }

    string TextFiltering_Content = "";
    int TextFiltering_MaxTextLength = 0;
    int TextFiltering_SetCursorToEndOfControlOnNextNumberOfRenders = 0;
    bool ShouldSetTexboxFocusOnNextRender = false;
    static string TextFiltering_CurrentActiveTextboxName = "onlytextbox";
    #endregion
}




/// <summary>
/// Edits text only while it is the manager's ActiveTextbox; at other times it draws as a label in
/// the skin's text field style. A mouse-down inside it makes it active, but not while any dropdown
/// is expanded.
/// </summary>
public class ZenmevelTextbox : AbstractZenmevelControl
{
    /// <summary>
    /// Shared counter that gives each newly active textbox a unique control name for focusing.
    /// </summary>
    static int LastActiveTextboxNumber = 1;

    private string content = "";
    public int MaxTextLength = 0;
    
    public OnChangeDelegate OnChangeDelegate = null;

    public bool IsPasswordField = false;

    public bool ShouldCaptureAllInputWhileDisplayed = false;

    private ZenmevelTextboxValidationType validationType = ZenmevelTextboxValidationType.NONE;

    private ZenmevelIntegerForTextboxDelegate minimumValueDelegate = null;
    private ZenmevelIntegerForTextboxDelegate maximumValueDelegate = null;

    bool ShouldSetFocusOnNextRender = false;

    int SetCursorToEndOfControlOnNextNumberOfRenders = 0;

    public bool ShouldAlwaysBecomeActiveTextboxWhenVisible = false;

    private int MyTextboxNumber = -1;

    public ZenmevelTextbox()
    {
    }

    public void SetText(string NewText)
    {
        this.content = NewText;
    }

    /// <summary>
    /// INTEGER mode turns unparsable content into "0". Example: an in-progress "-" or an empty box
    /// reads as "0".
    /// </summary>
    public string GetText()
    {
        if (this.ValidationType == ZenmevelTextboxValidationType.INTEGER)
        {
            int holderInt;
            if (int.TryParse(this.content, out holderInt))
                return holderInt.ToString();
            else
                return "0";
        }
        else if (this.ValidationType == ZenmevelTextboxValidationType.SERIALIZATION_SAFE_TEXT)
        {
            return this.content;
        }
        else
            return this.content;
    }

    public ZenmevelTextboxValidationType ValidationType
    {
        get
        {
            return this.validationType;
        }
        set
        {
            this.validationType = value;
        }
    }

    public ZenmevelIntegerForTextboxDelegate MinimumValueDelegate
    {
        get
        {
            return this.minimumValueDelegate;
        }
        set
        {
            this.minimumValueDelegate = value;
        }
    }
    public ZenmevelIntegerForTextboxDelegate MaximumValueDelegate
    {
        get
        {
            return this.maximumValueDelegate;
        }
        set
        {
            this.maximumValueDelegate = value;
        }
    }


    /// <summary>
    /// Makes this the active textbox and gives it the keyboard on its next draw.
    /// </summary>
    public void SetFocus()
    {
        this.SetAsActiveTextbox();
        this.ShouldSetFocusOnNextRender = true;
    }

    /// <summary>
    /// Does nothing while any dropdown is expanded, because text boxes and expanded dropdowns
    /// cannot be active together.
    /// </summary>
    public void SetAsActiveTextbox()
    {
        if (ZenmevelGUIManager.Instance.ActiveTextbox == this)
            return;
        if (ZenmevelGUIManager.Instance.ExpandedDropdown != null)
            return;
        ZenmevelGUIManager.Instance.ActiveTextbox = this;
        this.ShouldSetFocusOnNextRender = true;
    }

    public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
        Rect bounds = this.GetBounds(ParentBounds);
        if (ZenmevelGUIManager.Instance.ActiveTextbox == this)
        {
            // The number is assigned on the first active render. Since it is reset when the box
            // goes inactive, each activation gets a new one.
            if (this.MyTextboxNumber < 0)
            {
                this.MyTextboxNumber = LastActiveTextboxNumber;
                LastActiveTextboxNumber++;
            }
            GUI.SetNextControlName("textb" + this.MyTextboxNumber);
            string PreviousContent = this.content;
            string NewContent = "";
            if (IsPasswordField)
                NewContent = GUI.PasswordField(bounds, this.content, '*');
            else
            {
                NewContent = GUI.TextField(bounds, this.content);
            }
            // Focus is applied after the field is created in this pass, so FocusControl can find
            // it by name.
            if (this.ShouldSetFocusOnNextRender)
            {
                GUI.FocusControl("textb" + this.MyTextboxNumber);
                this.ShouldSetFocusOnNextRender = false;
            }
            // The counter moves the cursor to the end for that many passes, one step per pass.
            if (this.SetCursorToEndOfControlOnNextNumberOfRenders > 0)
            {
                TextEditor Editor = (TextEditor)GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl);
                if (Editor != null)
                {
                    Editor.MoveTextEnd();
                }
                this.SetCursorToEndOfControlOnNextNumberOfRenders--;
            }
            if (this.IsEnabled)
            {
                switch (this.ValidationType)
                {
                    case ZenmevelTextboxValidationType.NONE:
                        // A value of 0 or below means no limit. Otherwise the whole edit is
                        // rejected at the limit. Example: a limit of 10 accepts at most 9
                        // characters, and a paste that would reach 10 is dropped entirely.
                        if (this.MaxTextLength <= 0 || NewContent.Length < this.MaxTextLength)
                            this.content = NewContent;
                        break;
                    case ZenmevelTextboxValidationType.INTEGER:
                        // An empty box or a lone "-" are kept as in-progress input. Neither
                        // parses, so the bound checks below are skipped.
                        if (NewContent == "")
                            this.content = "";
                        else if (NewContent == "-")
                            this.content = "-";
                        int holderInt;
                        // A parsed value inside the bounds is stored in canonical form, for
                        // example "0012" becomes "12". A value out of bounds or unparsable leaves
                        // the old content. MaxTextLength is not applied in this mode.
                        if (int.TryParse(NewContent, out holderInt))
                        {
                            if (this.MinimumValueDelegate != null && holderInt < this.MinimumValueDelegate(this))
                            {
                                break;
                            }
                            if (this.MaximumValueDelegate != null && holderInt > this.MaximumValueDelegate(this))
                            {
                                break;
                            }
                            this.content = holderInt.ToString();
                        }
                        break;
                    case ZenmevelTextboxValidationType.SERIALIZATION_SAFE_TEXT:
                        // Each character must be a letter, a digit, a space, '-' or '_'; any other
                        // character rejects the whole edit. Example: typing "ab,c" leaves the
                        // content as "ab".
                        if (this.MaxTextLength <= 0 || NewContent.Length < this.MaxTextLength)
                        {
                            char c;
                            bool shouldReallyTake = true;
                            for (int i = 0; i < NewContent.Length; i++)
                            {
                                c = NewContent[i];
                                if (!Char.IsLetterOrDigit(c))
                                {
                                    switch (c)
                                    {
                                        case ' ':
                                        case '-':
                                        case '_':
                                            break;
                                        default:
                                            shouldReallyTake = false;
                                            break;
                                    }
                                }
                                if (!shouldReallyTake) break;
                            }

                            if (shouldReallyTake)
                                this.content = NewContent;
                        }
                        break;
                }
            }
            // Fires only when the stored content really changed, with the old and new text.
            // Rejected edits and SetText do not fire it.
            if (PreviousContent != this.content)
            {
                if (this.OnChangeDelegate != null)
                {
                    OnChangeDelegate(PreviousContent, this.content);
                }
            }
        }
        else
        {
            // Dropping the number means the next activation gets a fresh control name.
            this.MyTextboxNumber = -1;
            GUI.Label(bounds, this.content, MainCameraLogic.Instance.CurrentSkin.textField);
            // Auto-activation is held back while a popup is due to be drawn on the next GUI frame.
            if (ShouldAlwaysBecomeActiveTextboxWhenVisible && !Popup.Instance.ShouldBeDrawnNextGUIFrame)
                this.SetAsActiveTextbox();
        }

        // While a dropdown is expanded, the box gives up the active role and ignores clicks and
        // mouseover.
        if (ZenmevelGUIManager.Instance.ExpandedDropdown != null)
        {
            if (ZenmevelGUIManager.Instance.ActiveTextbox == this)
                ZenmevelGUIManager.Instance.ActiveTextbox = null;//text boxes can't be on the same level as expanded dropdowns, and will close them
        }
        else
        {
            if (bounds.Contains(MousePositionFromTopLeft))
            {
                if (Event.current.isMouse && Event.current.type == EventType.MouseDown && ZenmevelGUIManager.Instance.ActiveTextbox != this)
                {
                    // Activation sets the focus flag, so the keyboard arrives on the next render,
                    // when the text field is drawn.
                    this.SetAsActiveTextbox();
                }
            }
            this.TryMouseoverEvent(bounds, MousePositionFromTopLeft);
        }
    }
}






/// <summary>
/// A checkbox with an optional text label drawn beside it. Its change delegate can veto a click.
/// </summary>
public class ZenmevelToggle : AbstractZenmevelControl
{

    private bool isOn = false;
    private string labelText = "";

    private ZenmevelToggleChangedDelegate changedDelegate = null;

    public ZenmevelToggle()
    {
    }

    public void SetIsOn(bool NewValue)
    {
        this.isOn = NewValue;
    }

    public bool GetIsOn()
    {
        return this.isOn;
    }

    public void SetLabelText(string NewLabelText)
    {
        this.labelText = NewLabelText;
    }

    public void SetChangedDelegate(ZenmevelToggleChangedDelegate NewChangedDelegate)
    {
        this.changedDelegate = NewChangedDelegate;
    }

    public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
        Rect bounds = this.GetBounds(ParentBounds);
        // GUI.Toggle returns the state after this pass, so a difference means the user clicked it.
        // A disabled toggle ignores the click.
        if (this.isOn != GUI.Toggle(bounds, this.isOn, "") && this.IsEnabled)
        {
            this.isOn = !this.isOn;
            // The delegate sees the new value; returning false flips the state back, so the click
            // has no effect.
            if (this.changedDelegate != null)
                if (!this.changedDelegate(this.isOn))
                    this.isOn = !this.isOn;
        }
        if (this.labelText != null && this.labelText != "")
            ZenmevelGUIManager.Instance.DrawTextViaRenderer(new Rect(bounds.x + 20, bounds.y + 7, bounds.width - 20, bounds.height), this.labelText, FontType.LightNormalNowrap, false, false);
        this.TryMouseoverEvent(bounds, MousePositionFromTopLeft);
    }

}
