/*
 * Describes modular ship layouts. Attachment points say where on a parent ship a module may sit
 * and which module types fit there, and templates name a parent ship type plus an ordered list of
 * module types. Templates round-trip through a '%'-separated string, which is also how they are
 * copied. A template can be looked up by an integer index that is a built-in template position, a
 * negative no-template marker, or an encoded reference to another player's saved design. Extension
 * methods on SpecialModuleType group the hero and corvette kinds, and several display flags are
 * built from those two groups.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zenmevel.Universal;
/// <summary>
/// One mounting slot on a parent ship: an offset from the ship and the list of module types it
/// accepts. ShipModuleFunctions reads these by index alongside a ship's Modules array.
/// </summary>
public class ShipAttachmentPoint
{
    public readonly int XOffset;
    public readonly int YOffset;
    public readonly ForegroundObjectType[] AllowedObjectTypes;
    /// <summary>
    /// Defaults to 0 unless the four-argument constructor supplies one; nothing in this class reads
    /// it.
    /// </summary>
    public readonly int FillPriority;
    public ShipAttachmentPoint(int XOffset, int YOffset, ForegroundObjectType[] AllowedObjectTypes)
    {
        this.XOffset = XOffset;
        this.YOffset = YOffset;
        this.AllowedObjectTypes = AllowedObjectTypes;
        this.FillPriority = 0; //default priority
    }
    /// <summary>
    /// Chains to the three-argument constructor first, so FillPriority is set to 0 there and then
    /// overwritten here.
    /// </summary>
    public ShipAttachmentPoint(int FillPriority, int XOffset, int YOffset, ForegroundObjectType[] AllowedObjectTypes)
        : this(XOffset, YOffset, AllowedObjectTypes)
    {
        this.FillPriority = FillPriority;
    }

    /// <summary>
    /// Linear scan of the allowed list; an empty array mounts nothing, and a null array throws on
    /// the Length read.
    /// </summary>
    public bool CanMountModule(ForegroundObjectType moduleType)
    {
        for (int i = 0; i < this.AllowedObjectTypes.Length; i++) //deliberately not using a foreach to avoid allocations
            if (this.AllowedObjectTypes[i] == moduleType)
                return true;
        return false;
    }
}
public class ModularShipTemplate
{
    /// <summary>
    /// Sentinel index meaning the unit has no template. GetModuleTemplateObjectFromTemplateIndex
    /// returns null for it, as it does for any value from -1 to -99.
    /// </summary>
    public const int NO_TEMPLATE = -1;
    public ForegroundObjectType ParentShipType;
    public string DisplayName;
    public string Description;
    public string Abbreviation;
    public readonly ForegroundObjectType[] ModuleTypes;
    /// <summary>
    /// Uses the parent type's enum name as the lookup prefix. For a parent named X and index 2 it
    /// looks up X_Template_2_Full, X_Template_2_Desc and X_Template_2_Abbr.
    /// </summary>
    public ModularShipTemplate(ForegroundObjectType parentShipType, int templateIndex, ForegroundObjectType[] ModuleTypes)
        : this(parentShipType, parentShipType.ToString(), templateIndex, ModuleTypes)
    {
    }
    public ModularShipTemplate(ForegroundObjectType parentShipType, string OverrideTemplatePrefix, int templateIndex, ForegroundObjectType[] ModuleTypes)
    {
        this.ParentShipType = parentShipType;
        this.DisplayName = Language.Current.GetValue(OverrideTemplatePrefix + "_Template_" + templateIndex.ToString() + "_Full");
        this.Description = Language.Current.GetValue(OverrideTemplatePrefix + "_Template_" + templateIndex.ToString() + "_Desc");
        this.Abbreviation = Language.Current.GetValue(OverrideTemplatePrefix + "_Template_" + templateIndex.ToString() + "_Abbr");
        this.ModuleTypes = ModuleTypes;
    }
    /// <summary>
    /// Leaves all three text fields empty, which GetIsAIOnly reads as AI-only;
    /// DeserializeFromString also uses this constructor and fills the text in afterwards.
    /// </summary>
    public ModularShipTemplate(ForegroundObjectType parentShipType, ForegroundObjectType[] ModuleTypes)
    {
        this.ParentShipType = parentShipType;
        this.DisplayName = "";
        this.Description = "";
        this.Abbreviation = "";
        this.ModuleTypes = ModuleTypes;
    }
    /// <summary>
    /// Writes the parent type, abbreviation, display name and description, then one field per
    /// module type, all joined by '%'. For example, parent 5 with modules 7 and 9 and empty texts
    /// gives 5%%%%7%9.
    /// </summary>
    public void SerializeToStringBuilder(StringBuilder Builder)
    {
        Builder.Append((int)this.ParentShipType).Append('%');
        Builder.Append(this.Abbreviation).Append('%');
        Builder.Append(this.DisplayName).Append('%');
        Builder.Append(this.Description);

        // A null module array writes no module fields, so it reads back as an empty array rather
        // than null.
        if (this.ModuleTypes != null)
        {
            for (int i = 0; i < this.ModuleTypes.Length; i++)
                Builder.Append('%').Append((int)this.ModuleTypes[i]);
        }
    }
    public static ModularShipTemplate DeserializeFromString(string Data)
    {
        string[] splits = Data.Split('%');
        ForegroundObjectType NewParentShipType = (ForegroundObjectType)Convert.ToInt32(splits[0]);
        ForegroundObjectType[] NewModuleTypes = null;

        // Fields 0 to 3 are the fixed header and every later field is a module type, so 6 fields
        // give 2 modules.
        if (splits.Length > 4)
        {
            NewModuleTypes = new ForegroundObjectType[splits.Length - 4];
            for (int i = 4; i < splits.Length; i++)
            {
                NewModuleTypes[i - 4] = (ForegroundObjectType)Convert.ToInt32(splits[i]);
            }
        }
        else
        {
            NewModuleTypes = new ForegroundObjectType[0];
        }
        // The text fields are set after construction because this constructor leaves them empty.
        ModularShipTemplate mst = new ModularShipTemplate(NewParentShipType, NewModuleTypes);
        mst.Abbreviation = splits[1];
        mst.DisplayName = splits[2];
        mst.Description = splits[3];
        return mst;
    }
    /// <summary>
    /// Deep copy by serialising and parsing back. The result gets its own module array, and a null
    /// array on the source becomes an empty one.
    /// </summary>
    public ModularShipTemplate GetCopy()
    {
        StringBuilder tempBuilder = new StringBuilder();
        this.SerializeToStringBuilder(tempBuilder);
        return ModularShipTemplate.DeserializeFromString(tempBuilder.ToString());
    }

    /// <summary>
    /// Compares field by field, and module order matters. If either side has a null module array
    /// the result is false, even when both are null.
    /// </summary>
    public bool GetIsEquivalentTo(ModularShipTemplate Other)
    {
        if (Other == null)
            return false;

        if (this.ParentShipType != Other.ParentShipType || this.DisplayName != Other.DisplayName || this.Abbreviation != Other.Abbreviation || this.Description != Other.Description)
            return false;
        
        if (this.ModuleTypes == null || Other.ModuleTypes == null)
            return false;
        
        if (this.ModuleTypes.Length != Other.ModuleTypes.Length)
            return false;

        for (int i = 0; i < this.ModuleTypes.Length; i++)
        {
            if (this.ModuleTypes[i] != Other.ModuleTypes[i])
                return false;
        }
        return true;
    }

    /// <summary>
    /// Values 0 and up index the unit type's built-in templates, and -1 to -99 mean no template.
    /// Values of -100 or below encode another player's design as -(100 * (player + 1) + n), where n
    /// counts only that player's designs whose parent type matches UnitData.
    /// </summary>
    public static ModularShipTemplate GetModuleTemplateObjectFromTemplateIndex(ForegroundUnitType UnitData, int TemplateIndex)
    {
        if (TemplateIndex < -99) //it's a custom template from the design list
        {
            // Example: -205 gives player (205 / 100) - 1 = 1 and item 205 % 100 = 5, which is
            // player 1's sixth matching design.
            int otherPlayerIndex = (-TemplateIndex / 100) - 1;
            int templatedItemIndex = -TemplateIndex % 100;
            // Only player slots 0 to 7 are checked; an out-of-range or empty slot falls through to
            // null.
            if (otherPlayerIndex >= 0 && otherPlayerIndex < 8)
            {
                if (Game.Instance.players[otherPlayerIndex] != null)
                {
                    List<PlayerShipDesign> designs = Game.Instance.players[otherPlayerIndex].GalaxySettings.ShipDesigns;
                    int tempIndex = 0;
                    ModularShipTemplate mst = null;
                    for (int i = 0; i < designs.Count; i++)
                    {
                        mst = designs[i].Design;
                        if (mst.ParentShipType != UnitData.Immutable.Type)
                            continue;
                        // tempIndex advances only on matching designs, so designs for other parent
                        // types don't use up item numbers.
                        if (tempIndex == templatedItemIndex)
                            return mst;
                        tempIndex++;
                    }
                }
            }
        }
        else if (TemplateIndex < 0) //< 0 should mean that it was converted from an enum
        {
            return null; //NO_TEMPLATE translated out of enum means that they don't HAVE a template
        }
        else if (UnitData.Immutable.ModularShipTemplates != null && TemplateIndex < UnitData.Immutable.ModularShipTemplates.Length)
        {
            // An index past the end of the built-in array, or a null array, falls through to the
            // final null.
            return UnitData.Immutable.ModularShipTemplates[TemplateIndex];
        }
        return null;
    }
    /// <summary>
    /// Needs a non-null ModuleTypes; each module name is followed by a comma, including the last.
    /// </summary>
    public string GetDebugString()
    {
        string debug = "";
        debug = debug + this.ParentShipType.ToString() + " : " + this.Abbreviation + " : " + this.DisplayName + " : ";
        for (int i = 0; i < this.ModuleTypes.Length; i++)
            debug = debug + this.ModuleTypes[i].ToString() + ",";
        return debug;
    }
    /// <summary>
    /// True only when all three texts are empty, as the short constructor leaves them; a localised
    /// template counts as AI-only only if all three lookups returned empty strings.
    /// </summary>
    public bool GetIsAIOnly()
    {
        return this.Abbreviation == "" && this.Description == "" && this.DisplayName == "";
        //if they're all empty, that means they're AI only, so return true
        //otherwise it's a real one and should be shown, so return false
    }
}
/// <summary>
/// Hero kinds are HeroSmall and HeroLarge, corvette kinds are CorvetteSmall and CorvetteLarge, and
/// the three flags below are built from these two tests.
/// </summary>
public static class SpecialModuleTypeExtensionMethods
{
    public static bool GetIsHeroType(this SpecialModuleType SpecialModuleType)
    {
        switch (SpecialModuleType)
        {
            case SpecialModuleType.HeroSmall:
            case SpecialModuleType.HeroLarge:
                return true;
            default: return false;
        }
    }
    public static bool GetIsCorvetteType(this SpecialModuleType SpecialModuleType)
    {
        switch (SpecialModuleType)
        {
            case SpecialModuleType.CorvetteSmall:
            case SpecialModuleType.CorvetteLarge:
                return true;
            default: return false;
        }
    }
    public static bool GetShouldNotShowOnShipDesignWindowIfHigherMarkEligible(this SpecialModuleType SpecialModuleType)
    {
        return SpecialModuleType.GetIsHeroType() || SpecialModuleType.GetIsCorvetteType();
    }
    public static bool GetShouldNotShowCostLine(this SpecialModuleType SpecialModuleType)
    {
        return SpecialModuleType.GetIsHeroType() || SpecialModuleType.GetIsCorvetteType();
    }
    /// <summary>
    /// Only the hero kinds return true here, not the corvettes.
    /// </summary>
    public static bool GetShouldNotShowOnBuyMenuIfPrereqLocked(this SpecialModuleType SpecialModuleType)
    {
        return SpecialModuleType.GetIsHeroType();
    }
}
