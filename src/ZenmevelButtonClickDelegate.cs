/// <summary>
/// A parameterless click handler that ZenmevelQueuedButtonClickDelegate.Execute runs later.
/// </summary>
public delegate void ZenmevelButtonClickDelegate();
