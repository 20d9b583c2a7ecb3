/*
 * Lays out and draws a table. Column widths come from each column's minimum and maximum, and row
 * heights come from measured wrapped text. The rows sit in a scroll view below an optional fixed
 * header row. Render recomputes every width and height on each pass, so changes to Rows, Columns
 * or cell text show at once. RenderRow draws each row's backgrounds, buttons, images and text cell
 * by cell, and clicks are queued with ZenmevelGUIManager to run later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A table of rows of cells under a set of column definitions. The first row can stay frozen above
/// the scrolling rows as a header. Clicks on clickable cells run the cell's own delegate and then
/// OverallClickDelegate with the cell's row and column.
/// </summary>
public class ZenmevelGrid : AbstractZenmevelControl
{
    /// <summary>
    /// Cells match columns by index; cells beyond the last column are neither measured nor drawn.
    /// </summary>
    public readonly List<ZenmevelGridRow> Rows = new List<ZenmevelGridRow>();
    public readonly List<ZenmevelGridColumnDefinition> Columns = new List<ZenmevelGridColumnDefinition>();
    /// <summary>
    /// Gets the row index, with the frozen header counted as row 0, and the column index of the
    /// clicked cell.
    /// </summary>
    public ZenmevelGridOverallDelegate OverallClickDelegate = null;
    /// <summary>
    /// Called during Render, on each pass, for the cell under the mouse, with the same row and
    /// column indices.
    /// </summary>
    public ZenmevelGridOverallDelegate OverallMouseoverDelegate = null;
    /// <summary>
    /// Multiplies the measured height of wrapped cell text before it is fitted to the row's height
    /// limits.
    /// </summary>
    public float OverallSizeShrinkageHack = 1f;
    public bool DisableDrawingOfBackground = false;
    public bool DisableDrawingOfDividers = false;
    /// <summary>
    /// When this is set and at least one row exists, row 0 is drawn above the scroll view and stays
    /// in place.
    /// </summary>
    public bool FreezeFirstRow = true;
    private Vector2 scrollPosition;

    public ZenmevelGridRow AddRow()
    {
        // The row keeps this grid as its Table.
        ZenmevelGridRow row = new ZenmevelGridRow( this );
        this.Rows.Add( row );
        return row;
    }

    public ZenmevelGridColumnDefinition AddColumn()
    {
        ZenmevelGridColumnDefinition column = new ZenmevelGridColumnDefinition();
        this.Columns.Add( column );
        return column;
    }

    /// <summary>
    /// From StartingRowIndex on, either removes the rows or empties their cells for reuse.
    /// </summary>
    public void ClearRowCellContents( int StartingRowIndex, bool ShouldAlsoRemoveRows )
    {
        // A start at or past the end does nothing; a negative start makes RemoveRange or the
        // indexer throw.
        if ( StartingRowIndex >= this.Rows.Count )
            return;
        if ( ShouldAlsoRemoveRows )
        {
            this.Rows.RemoveRange( StartingRowIndex, this.Rows.Count - StartingRowIndex );
            return;
        }
        // The row objects and their height limits stay, and only ClearContents is called on each
        // cell.
        for ( int i = StartingRowIndex; i < this.Rows.Count; i++ )
            foreach ( ZenmevelGridCell cell in this.Rows[i].Cells )
                cell.ClearContents();
    }

    /// <summary>
    /// Columns start at their minimum widths; spare width is shared out up to each maximum, and a
    /// shortfall shrinks all columns in proportion.
    /// </summary>
    private float[] GetColumnWidths( float AvailableWidth )
    {
        float[] widths = new float[this.Columns.Count];
        float total = 0;
        for ( int i = 0; i < widths.Length; i++ )
        {
            widths[i] = this.Columns[i].MinimumWidth;
            total += widths[i];
        }
        // Shrink case: minimums of 100 and 300 in 200 of space scale by 0.5 to 50 and 150, and
        // maximums are ignored. The total > 0 test prevents a division by zero.
        if ( total > AvailableWidth && total > 0 )
        {
            for ( int i = 0; i < widths.Length; i++ )
                widths[i] *= AvailableWidth / total;
            return widths;
        }
        // Spare width is shared evenly among the columns still below their maximum, again and
        // again until it is used up or every column is at its maximum.
        float spare = AvailableWidth - total;
        // For example, 300 spare across columns with room for 50, 400 and 400: the first round
        // adds 50, 100 and 100, leaving 50, and the second adds 25 to each of the last two.
        // Stopping below half a pixel ends the loop even when a tiny remainder is left.
        while ( spare > 0.5f )
        {
            int growable = 0;
            for ( int i = 0; i < widths.Length; i++ )
                if ( widths[i] < this.Columns[i].MaximumWidth )
                    growable++;
            if ( growable == 0 )
                break;
            float share = spare / growable;
            for ( int i = 0; i < widths.Length; i++ )
            {
                float growth = Math.Min( share, this.Columns[i].MaximumWidth - widths[i] );
                if ( growth <= 0 )
                    continue;
                widths[i] += growth;
                spare -= growth;
            }
        }
        return widths;
    }

    /// <summary>
    /// A row whose maximum is not above its minimum keeps its minimum without measuring anything.
    /// Otherwise the tallest wrapped cell text sets the height, limited to the row's range.
    /// </summary>
    private float GetRowHeight( ZenmevelGridRow Row, float[] Widths )
    {
        float height = Row.MinimumHeight;
        if ( Row.MaximumHeight <= Row.MinimumHeight )
            return height;
        for ( int i = 0; i < Row.Cells.Count && i < Widths.Length; i++ )
        {
            ZenmevelGridCell cell = Row.Cells[i];
            if ( string.IsNullOrEmpty( cell.Text ) )
                continue;
            // Measured at the column width less 4, the same width RenderRow gives the text after
            // its 2-pixel inset on each side. For example, text 50 high with a factor of 0.8
            // counts as 40.
            float textHeight = ZenmevelGUIManager.Instance.MeasureTextViaRenderer( cell.Text, GetFont( cell ), (int)Widths[i] - 4 ).Height * this.OverallSizeShrinkageHack;
            height = Math.Max( height, textHeight );
        }
        // Text taller than MaximumHeight gets no more room than that.
        return Math.Min( height, Row.MaximumHeight );
    }

    private static FontType GetFont( ZenmevelGridCell Cell )
    {
        // Measuring and drawing both call this, so they always use the same font for a cell.
        return Cell.IsHeader ? FontType.SmallBold : FontType.SmallInfo;
    }

    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        Rect bounds = this.GetBounds( ParentBounds );
        // The background and dividers are drawn only on the last OnGUI call before the repaint,
        // while the buttons run on every pass so they can take input.
        if ( !this.DisableDrawingOfBackground && Game.IsLastOnGUICallBeforeActualRepaint )
            Game.Instance.renderer.DrawGUITexture( ColorMath.GetSolidColorTexture_SideLength16_Alpha1( ColorMath.Black ), bounds );
        // The header and the scrolled rows share these widths, with 20 pixels held back for the
        // scrollbar.
        float[] widths = this.GetColumnWidths( bounds.width - 20 );
        float[] heights = new float[this.Rows.Count];
        for ( int i = 0; i < heights.Length; i++ )
            heights[i] = this.GetRowHeight( this.Rows[i], widths );

        int firstScrolledRow = 0;
        float headerHeight = 0;
        if ( this.FreezeFirstRow && this.Rows.Count > 0 )
        {
            firstScrolledRow = 1;
            headerHeight = heights[0];
            // The header is drawn in screen coordinates, so its offset is zero and its mouseover
            // test uses the whole bounds.
            this.RenderRow( 0, bounds.x, bounds.y, widths, headerHeight, new Vector2( 0, 0 ), bounds, MousePositionFromTopLeft );
        }

        // The scroll area starts below the header and is shortened by the header's height.
        Rect scrollArea = new Rect( bounds.x, bounds.y + headerHeight, bounds.width, bounds.height - headerHeight );
        float contentHeight = 0;
        for ( int i = firstScrolledRow; i < heights.Length; i++ )
            contentHeight += heights[i];
        // The content is at least as tall as the area, so a short table still fills it.
        this.scrollPosition = GUI.BeginScrollView( scrollArea, this.scrollPosition, new Rect( 0, 0, bounds.width - 20, Math.Max( contentHeight, scrollArea.height ) ), false, false );
        // Rows inside the scroll view are placed in its coordinates; this offset takes them back to
        // the screen for the mouseover test.
        Vector2 screenOffset = new Vector2( scrollArea.x - this.scrollPosition.x, scrollArea.y - this.scrollPosition.y );
        float y = 0;
        for ( int i = firstScrolledRow; i < this.Rows.Count; i++ )
        {
            // Y counts from 0 inside the view, and each row starts where the previous one ended.
            this.RenderRow( i, 0, y, widths, heights[i], screenOffset, scrollArea, MousePositionFromTopLeft );
            y += heights[i];
        }
        GUI.EndScrollView();
    }

    /// <summary>
    /// X and Y are in the current GUI area's coordinates; ScreenOffset maps them to the screen and
    /// VisibleArea limits the mouseover test.
    /// </summary>
    private void RenderRow( int RowIndex, float X, float Y, float[] Widths, float Height, Vector2 ScreenOffset, Rect VisibleArea, Vector3 MousePositionFromTopLeft )
    {
        ZenmevelGridRow row = this.Rows[RowIndex];
        float x = X;
        for ( int columnIndex = 0; columnIndex < row.Cells.Count && columnIndex < Widths.Length; columnIndex++ )
        {
            ZenmevelGridCell cell = row.Cells[columnIndex];
            Rect cellRect = new Rect( x, Y, Widths[columnIndex], Height );
            // Advances for every cell, even an empty one, so later cells stay in their columns.
            x += Widths[columnIndex];
            if ( cell.BackgroundColor.a > 0 && Game.IsLastOnGUICallBeforeActualRepaint )
                Game.Instance.renderer.DrawGUITexture( ColorMath.GetSolidColorTexture_SideLength16_Alpha1( cell.BackgroundColor ), cellRect );
            // ShouldDrawAsButton alone gives a button with no cell delegate, and a click on it
            // still runs OverallClickDelegate.
            if ( cell.ShouldDrawAsButton || cell.ClickDelegate != null )
            {
                if ( GUI.Button( cellRect, "" ) && this.IsEnabled )
                {
                    // columnIndex is the for-loop variable, shared by every closure and changed by
                    // later iterations, so it is copied; without the copy the queued call would
                    // see the loop's final value.
                    int clickedRow = RowIndex;
                    int clickedColumn = columnIndex;
                    // The delegates are checked for null when the queue runs, so a ClickDelegate
                    // set on the cell before then is the one that gets called.
                    ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled( delegate
                    {
                        if ( cell.ClickDelegate != null )
                            cell.ClickDelegate();
                        if ( this.OverallClickDelegate != null )
                            this.OverallClickDelegate( clickedRow, clickedColumn );
                    } );
                }
            }
            // The image and text are not gated on the last OnGUI call the way the background is.
            if ( cell.Image != null )
                Game.Instance.renderer.DrawGUIImage( cell.Image, cellRect.x + 2, cellRect.y + 2 );
            // Inset 2 pixels on each side, matching the width GetRowHeight measured at, and not
            // centred horizontally.
            if ( !string.IsNullOrEmpty( cell.Text ) )
                ZenmevelGUIManager.Instance.DrawTextViaRenderer( new Rect( cellRect.x + 2, cellRect.y, cellRect.width - 4, cellRect.height ), cell.Text, GetFont( cell ), false, true, cell.ForegoundColor );
            if ( this.OverallMouseoverDelegate != null )
            {
                Rect screenRect = new Rect( cellRect.x + ScreenOffset.x, cellRect.y + ScreenOffset.y, cellRect.width, cellRect.height );
                // Both tests are needed, because a cell scrolled out of view can be under the
                // mouse while outside VisibleArea.
                if ( screenRect.Contains( MousePositionFromTopLeft ) && VisibleArea.Contains( MousePositionFromTopLeft ) )
                    this.OverallMouseoverDelegate( RowIndex, columnIndex );
            }
        }
        // A 1-pixel line along the row's bottom, as wide as the cells drawn (x - X), so a row with
        // fewer cells gets a shorter line.
        if ( !this.DisableDrawingOfDividers && Game.IsLastOnGUICallBeforeActualRepaint )
            Game.Instance.renderer.DrawGUITexture( ColorMath.GetSolidColorTexture_SideLength16_Alpha1( ColorMath.DarkerGray ), new Rect( X, Y + Height - 1, x - X, 1 ) );
    }
}
