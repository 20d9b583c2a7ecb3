/// <summary>
/// HumanPlayerRoleData fills its five slots from None upward.
/// </summary>
public enum HumanPlayerRole
{
    None,
    Normal,
    HelperOnly,
    FreeAgent,
    NormalAndFreeAgent
}
