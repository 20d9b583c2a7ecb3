/// <summary>
/// What a ZenmevelTextbox accepts as typed text.
/// </summary>
public enum ZenmevelTextboxValidationType
{
    NONE,
    INTEGER,
    SERIALIZATION_SAFE_TEXT
}
