/// <summary>
/// A parameterless action that returns nothing.
/// </summary>
public delegate void ZenmevelProcedureDelegate();
