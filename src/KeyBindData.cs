using UnityEngine;

/// <summary>
/// Name, description, input context and default key of one key bind. Name and description come from
/// the language table under "KeyBind_Name_" and "KeyBind_Desc_" followed by the enum name. The
/// context follows the name: context-menu binds belong to their menu, hero abilities to a selected
/// hero, galaxy display binds to the galaxy view, the modifier keys to any time, the rest to play.
/// Only the binds named after a key (the arrows, the modifier keys, pause, the speed's plus and minus,
/// the context menu's menu key, the control groups' digits) start bound to it, with Ctrl held to set a
/// control group or to place a unit on every matching spot of the planet (the buy tooltip's Ctrl-click),
/// and the chat box and the tutorial's advance to Return, the key a tutorial is advanced
/// with (TutorialStep.OnEnterKeyPressed), which is why chat never opens during a tutorial
/// (Game.OnKeyDownFirst); the others start unbound.
/// </summary>
public class KeyBindData
{
    public readonly KeyBind Bind;
    public readonly string Name;
    public readonly string Description;
    public readonly InputContext InputContext = InputContext.InGame;
    public readonly KeyCode DefaultKey = KeyCode.None;
    public readonly EventModifiers DefaultModifiers = EventModifiers.None;

    private static readonly System.Collections.Generic.Dictionary<KeyBind, KeyBindData> Dictionary = new System.Collections.Generic.Dictionary<KeyBind, KeyBindData>();

    private KeyBindData(KeyBind Bind)
    {
        this.Bind = Bind;
        this.Name = Language.Current.GetValue("KeyBind_Name_" + Bind);
        this.Description = Language.Current.GetValue("KeyBind_Desc_" + Bind);

        string name = Bind.ToString();
        if (name.StartsWith("ContextMenu_ArcPlace_"))
            this.InputContext = InputContext.ContextMenu_ArcPlace;
        else if (name.StartsWith("ContextMenu_GiveResources_"))
            this.InputContext = InputContext.ContextMenu_GiveResources;
        else if (name.StartsWith("ContextMenu_Move_"))
            this.InputContext = InputContext.ContextMenu_SpecialMove;
        else if (name.StartsWith("ContextMenu_SwitchGalaxyLayout_"))
            this.InputContext = InputContext.ContextMenu_SwitchGalaxyLayout;
        else if (name.StartsWith("ContextMenu_TopLevel_"))
            this.InputContext = InputContext.ContextMenu_TopLevel;
        else if (name.StartsWith("SelectionContextMenuTop_"))
            this.InputContext = InputContext.ContextMenu_Selection_TopLevel;
        else if (name.StartsWith("SpecialUnload_"))
            this.InputContext = InputContext.ContextMenu_SpecialUnload;
        else if (name.EndsWith("HeroAbility"))
            this.InputContext = InputContext.WithHeroSelected;
        else if (name.StartsWith("SetGalaxyDisplayModeTo_") || name.StartsWith("SetGalaxyFilterTo_"))
            this.InputContext = InputContext.GalaxyView;

        if (name.StartsWith("ControlGroup_"))
            this.DefaultKey = KeyCode.Alpha0 + (name[name.Length - 1] - '0');
        switch (Bind)
        {
            case KeyBind.Up: this.DefaultKey = KeyCode.UpArrow; break;
            case KeyBind.Down: this.DefaultKey = KeyCode.DownArrow; break;
            case KeyBind.Left: this.DefaultKey = KeyCode.LeftArrow; break;
            case KeyBind.Right: this.DefaultKey = KeyCode.RightArrow; break;
            case KeyBind.Shift: this.DefaultKey = KeyCode.LeftShift; this.InputContext = InputContext.AnyTime; break;
            case KeyBind.Ctrl: this.DefaultKey = KeyCode.LeftControl; this.InputContext = InputContext.AnyTime; break;
            case KeyBind.Alt: this.DefaultKey = KeyCode.LeftAlt; this.InputContext = InputContext.AnyTime; break;
            case KeyBind.OpenChatPopup: this.DefaultKey = KeyCode.Return; break;
            case KeyBind.InitiateTogglePauseGame: this.DefaultKey = KeyCode.Pause; break;
            case KeyBind.SimSpeedPlus: this.DefaultKey = KeyCode.Plus; break;
            case KeyBind.SimSpeedMinus: this.DefaultKey = KeyCode.Minus; break;
            case KeyBind.OpenDefaultContextMenu: this.DefaultKey = KeyCode.Menu; break;
            case KeyBind.SetControlGroup: this.DefaultKey = KeyCode.LeftControl; this.InputContext = InputContext.AnyTime; break;
            case KeyBind.AutoPlaceAtPlanet: this.DefaultKey = KeyCode.LeftControl; this.InputContext = InputContext.AnyTime; break;
            case KeyBind.AdvanceTutorial: this.DefaultKey = KeyCode.Return; break;
        }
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
