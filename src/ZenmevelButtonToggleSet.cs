/*
 * Shows items as a fixed-size grid of toggle buttons in a scroll view, keeping one bool per item
 * for whether it is picked. Callers set the items, which clears every pick, and can then change
 * picks by item or all at once. Lookups by item use List.IndexOf, so with duplicate items they
 * reach only the first copy. In Render a click flips that item's flag at once, and picked items
 * draw with a highlight style and yellow text. The last click of the pass is queued with
 * ZenmevelGUIManager together with a double-click flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A grid of item buttons, each of which is either selected or not; a click flips the item, then
/// the click delegate is queued. selectionStates runs parallel to items.
/// </summary>
public class ZenmevelButtonToggleSet<ItemType> : AbstractZenmevelControl
{
    private readonly List<ItemType> items = new List<ItemType>();
    /// <summary>
    /// Read by the same index as items, so the two must keep the same length; only SetItems changes
    /// both together.
    /// </summary>
    private readonly List<bool> selectionStates = new List<bool>();
    /// <summary>
    /// Picked items then draw with the plain button look and their normal text colour, though their
    /// flags still flip on click.
    /// </summary>
    public bool SuppressHighlightStyleForSelectedItems = false;
    /// <summary>
    /// With the default 0 by 0, every button has no area and perRow becomes the usable width in
    /// pixels, so SetSizePerItem is needed before items can be seen.
    /// </summary>
    private ZenmevelSize sizePerItem = ZenmevelSize.Create( 0, 0 );
    private Vector2 scrollPosition;
    private ZenmevelButtonSetItemClicked<ItemType> itemClickedDelegate = null;
    private ZenmevelButtonSetItemToGUIContentDelegate<ItemType> itemToGUIContentDelegate = null;
    private ZenmevelButtonSetItemMouseoverDelegate<ItemType> itemMouseoverDelegate = null;
    private float lastClicked;

    /// <summary>
    /// Replacing the items clears the selection.
    /// </summary>
    public void SetItems( IEnumerable<ItemType> Items )
    {
        this.items.Clear();
        this.selectionStates.Clear();
        if ( Items != null )
            this.items.AddRange( Items );
        // selectionStates was cleared above, so this adds exactly one false flag per item.
        while ( this.selectionStates.Count < this.items.Count )
            this.selectionStates.Add( false );
    }

    public List<ItemType> GetItems() { return this.items; }

    /// <summary>
    /// Uses the default equality for ItemType and returns -1 when the item is absent, which the
    /// callers below treat as doing nothing.
    /// </summary>
    private int IndexOf( ItemType Item )
    {
        return this.items.IndexOf( Item );
    }

    /// <summary>
    /// An item that is not in the list is ignored rather than added.
    /// </summary>
    public void AddSelectedItem( ItemType Item )
    {
        int index = this.IndexOf( Item );
        if ( index >= 0 )
            this.selectionStates[index] = true;
    }

    /// <summary>
    /// Unlike SetItems, a null sequence throws here, because foreach runs over it.
    /// </summary>
    public void AddSelectedItems( IEnumerable<ItemType> Items )
    {
        foreach ( ItemType item in Items )
            this.AddSelectedItem( item );
    }

    public void RemoveSelectedItem( ItemType Item )
    {
        int index = this.IndexOf( Item );
        if ( index >= 0 )
            this.selectionStates[index] = false;
    }

    public void ClearSelection()
    {
        for ( int i = 0; i < this.selectionStates.Count; i++ )
            this.selectionStates[i] = false;
    }

    public void SetAllSelected()
    {
        for ( int i = 0; i < this.selectionStates.Count; i++ )
            this.selectionStates[i] = true;
    }

    /// <summary>
    /// False both for an item that is not picked and for one that is not in the list.
    /// </summary>
    public bool GetHasSelectedItem( ItemType Item )
    {
        int index = this.IndexOf( Item );
        return index >= 0 && this.selectionStates[index];
    }

    /// <summary>
    /// Lazy: the flags are read when the result is enumerated, not when this method is called.
    /// </summary>
    public IEnumerable<ItemType> GetSelectedItems()
    {
        for ( int i = 0; i < this.items.Count; i++ )
            if ( this.selectionStates[i] )
                yield return this.items[i];
    }

    /// <summary>
    /// Counted afresh on every read by scanning all the flags.
    /// </summary>
    public int SelectedItemCount
    {
        get
        {
            int count = 0;
            for ( int i = 0; i < this.selectionStates.Count; i++ )
                if ( this.selectionStates[i] )
                    count++;
            return count;
        }
    }

    public void SetSizePerItem( ZenmevelSize SizePerItem )
    {
        this.sizePerItem = SizePerItem;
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

    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        Rect actualLocation = this.GetBounds( ParentBounds );
        float usableWidth = actualLocation.width - 20;
        // For example, a 420-wide control leaves 400, and items 100 wide fit 4 per row. The inner
        // Max prevents a division by zero, and the outer one keeps at least one per row.
        int perRow = Math.Max( 1, (int)( usableWidth / Math.Max( 1, this.sizePerItem.Width ) ) );
        // Ceiling division: 9 items at 4 per row gives 3 rows.
        int rows = ( this.items.Count + perRow - 1 ) / perRow;
        Rect viewRect = new Rect( 0, 0, usableWidth, Math.Max( rows * this.sizePerItem.Height, actualLocation.height ) );
        this.scrollPosition = GUI.BeginScrollView( actualLocation, this.scrollPosition, viewRect, false, false );

        // The style for picked buttons comes from slot 8 of the current skin's custom styles, so
        // the skin needs at least nine of them.
        GUIStyle highlightStyle = GUI.skin.customStyles[8];
        bool hasClickedItem = false;
        ItemType clickedItem = default( ItemType );
        for ( int i = 0; i < this.items.Count; i++ )
        {
            ItemType item = this.items[i];
            Rect location = new Rect( ( i % perRow ) * this.sizePerItem.Width, ( i / perRow ) * this.sizePerItem.Height, this.sizePerItem.Width, this.sizePerItem.Height );
            ZenmevelGUIContent content = this.itemToGUIContentDelegate != null ? this.itemToGUIContentDelegate( item ) : ZenmevelGUIContent.GetNextFree( item.ToString() );
            // Uses the flag from before this pass's click, so a just-clicked item shows its new
            // look from the next pass on.
            bool highlighted = this.selectionStates[i] && !this.SuppressHighlightStyleForSelectedItems;
            bool clicked = highlighted ? GUI.Button( location, "", highlightStyle ) : GUI.Button( location, "" );
            if ( clicked && this.IsEnabled )
            {
                // Flipped here, before the queued delegate runs, so that delegate already sees the
                // new state through GetHasSelectedItem.
                this.selectionStates[i] = !this.selectionStates[i];
                hasClickedItem = true;
                clickedItem = item;
            }
            if ( !string.IsNullOrEmpty( content.Text ) )
                ZenmevelGUIManager.Instance.DrawTextViaRenderer( location, content.Text, content.TextFont, true, true, highlighted ? ColorMath.Yellow : content.TextMainColor );

            if ( this.itemMouseoverDelegate != null )
            {
                // Same move to screen coordinates as in ZenmevelButtonSet: view y 40, in a control
                // at y 200 scrolled down 10, gives 230.
                location.x += actualLocation.x - this.scrollPosition.x;
                location.y += actualLocation.y - this.scrollPosition.y;
                // Also tested against actualLocation so that rows scrolled out of view don't fire.
                if ( location.Contains( MousePositionFromTopLeft ) && actualLocation.Contains( MousePositionFromTopLeft ) )
                    this.itemMouseoverDelegate( item );
            }
        }
        GUI.EndScrollView();

        if ( hasClickedItem )
        {
            // A click within 0.3 seconds of the last accepted click counts as a double click.
            bool doubleClick = Time.time - this.lastClicked < 0.3f;
            if ( this.itemClickedDelegate != null )
                ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled<ItemType>( this.itemClickedDelegate, clickedItem, doubleClick );
            // Recorded even when no delegate is set.
            this.lastClicked = Time.time;
        }
    }
}
