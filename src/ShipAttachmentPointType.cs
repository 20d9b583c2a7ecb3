/// <summary>
/// Index into a ship's ModuleTypes; the second utility module sits in the fifth slot.
/// </summary>
public enum ShipAttachmentPointType
{
    UtilityModulePt2 = 4
}
