/// <summary>
/// Receives a window's left x and top y as integer pixels.
/// </summary>
public delegate void ZenmevelQueuedWindowDelegate( int WindowLeftX, int WindowTopY );
