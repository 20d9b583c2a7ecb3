/// <summary>
/// Called with the row and column of the grid cell that was clicked or is under the mouse.
/// </summary>
public delegate void ZenmevelGridOverallDelegate( int RowIndex, int ColumnIndex );
