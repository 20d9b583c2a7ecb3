/// <summary>
/// The group identifiers unit types carry for the planetary summary (their GroupIdentifierField).
/// </summary>
public static class GroupIdentifier
{
    /// <summary>
    /// The highest identifier any unit type has.
    /// </summary>
    public static int HighestExistingIdentifier
    {
        get
        {
            int highest = 0;
            foreach ( ForegroundUnitTypeImmutable unitType in DatabaseContent.ImmutableUnitTypes )
                if ( unitType != null && unitType.GroupIdentifierField > highest )
                    highest = unitType.GroupIdentifierField;
            return highest;
        }
    }
}
