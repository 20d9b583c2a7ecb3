/// <summary>
/// Returning false puts the toggle back to its previous state.
/// </summary>
public delegate bool ZenmevelToggleChangedDelegate( bool NewValue );
