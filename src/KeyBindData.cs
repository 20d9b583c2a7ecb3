/// <summary>
/// Name and description of one key bind for the bindings menu and context menus, read from the
/// language table under "KeyBind_Name_" and "KeyBind_Desc_" followed by the enum name.
/// </summary>
public class KeyBindData
{
    public readonly KeyBind Bind;
    public readonly string Name;
    public readonly string Description;

    private static readonly System.Collections.Generic.Dictionary<KeyBind, KeyBindData> Dictionary = new System.Collections.Generic.Dictionary<KeyBind, KeyBindData>();

    private KeyBindData(KeyBind Bind)
    {
        this.Bind = Bind;
        this.Name = Language.Current.GetValue("KeyBind_Name_" + Bind);
        this.Description = Language.Current.GetValue("KeyBind_Desc_" + Bind);
    }

    /// <summary>Each bind's entry is made the first time it is asked for and kept after that.</summary>
    public static KeyBindData GetDataForBind(KeyBind Bind)
    {
        KeyBindData data;
        if (!Dictionary.TryGetValue(Bind, out data))
        {
            data = new KeyBindData(Bind);
            Dictionary[Bind] = data;
        }
        return data;
    }
}
