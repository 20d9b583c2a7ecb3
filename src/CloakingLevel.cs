/// <summary>
/// NotInvisible and Visible are None (not cloaked) under other names.
/// </summary>
public enum CloakingLevel
{
    None,
    Full,
    NotInvisible = None,
    Visible = None
}
