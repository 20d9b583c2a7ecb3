using System.Collections.Generic;

/// <summary>
/// Lobby toggle for one optional ship category, named from the language table under
/// "OptionalShipCategory_Name_" and "OptionalShipCategory_Desc_" followed by the enum name.
/// Dictionary is indexed by the category's value. The table fills itself on first use.
/// </summary>
public class OptionalShipCategoryData
{
    public readonly OptionalShipCategory Category;
    public readonly string Text;
    public readonly string Description;

    public static readonly OptionalShipCategoryData[] Dictionary = new OptionalShipCategoryData[(int)OptionalShipCategory.DireGuardianLairs + 1];
    public static readonly List<OptionalShipCategoryData> List = new List<OptionalShipCategoryData>();

    private OptionalShipCategoryData(OptionalShipCategory Category)
    {
        this.Category = Category;
        this.Text = Language.Current.GetValue("OptionalShipCategory_Name_" + Category);
        this.Description = Language.Current.GetValue("OptionalShipCategory_Desc_" + Category);
    }

    static OptionalShipCategoryData()
    {
        for (int i = 0; i < Dictionary.Length; i++)
        {
            Dictionary[i] = new OptionalShipCategoryData((OptionalShipCategory)i);
            List.Add(Dictionary[i]);
        }
    }
}
