using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The key bound to every KeyBind, and the per-frame check that turns held keys into
/// Game.ActiveKeyBinds and first presses into Game.OnKeyDownFirst. A binding counts only while its
/// input context is active.
/// </summary>
public class InputBindings
{
    public class InputKeyBinding
    {
        public readonly KeyBind Bind;
        public readonly InputContext InputContext;
        public KeyCode Key;
        public EventModifiers Modifiers;

        public InputKeyBinding( KeyBind Bind, InputContext InputContext, KeyCode Key, EventModifiers Modifiers ) {
            this.Bind = Bind;
            this.InputContext = InputContext;
            this.Key = Key;
            this.Modifiers = Modifiers;
        }

        // Binds of a top-level context menu close the menu once they have acted, unless they open
        // another menu; a sub-menu (special move, arc placement...) stays open through its
        // toggles, steps and points until its order is given.
        public bool TriesToAutoCloseContextMenu { get { return this.InputContext.ToString().EndsWith( "TopLevel" ) && !this.Bind.ToString().EndsWith( "ContextMenu" ); } }

        /// <summary>
        /// For example "Ctrl+Shift+A"; empty when nothing is bound.
        /// </summary>
        public string GetHumanReadableDescription() {
            if ( this.Key == KeyCode.None ) return "";
            StringBuilder builder = new StringBuilder();
            if ( ( this.Modifiers & EventModifiers.Control ) != 0 ) builder.Append( "Ctrl+" );
            if ( ( this.Modifiers & EventModifiers.Alt ) != 0 ) builder.Append( "Alt+" );
            if ( ( this.Modifiers & EventModifiers.Shift ) != 0 ) builder.Append( "Shift+" );
            return builder.Append( this.Key.ToString() ).ToString();
        }
    }

    // Set by Game.CheckInput every frame, indexed by InputContext.
    public static bool[] ActiveInputContexts = new bool[Enum.GetValues( typeof( InputContext ) ).Length];

    /// <summary>
    /// While set, the next key pressed (with the modifiers held) becomes this binding's key, and
    /// key events go to nothing else.
    /// </summary>
    public static InputKeyBinding BindingBeingEdited = null;

    public readonly Dictionary<KeyBind, InputKeyBinding> Bindings = new Dictionary<KeyBind, InputKeyBinding>();
    public readonly Dictionary<InputContext, List<InputKeyBinding>> BindingsByContext = new Dictionary<InputContext, List<InputKeyBinding>>();

    /// <summary>
    /// Every bind starts with the default key and context of its KeyBindData.
    /// </summary>
    public InputBindings() {
        foreach ( InputContext context in Enum.GetValues( typeof( InputContext ) ) )
            this.BindingsByContext[context] = new List<InputKeyBinding>();
        foreach ( KeyBind bind in Enum.GetValues( typeof( KeyBind ) ) ) {
            if ( bind == KeyBind.None ) continue;
            KeyBindData data = KeyBindData.GetDataForBind( bind );
            InputKeyBinding binding = new InputKeyBinding( bind, data.InputContext, data.DefaultKey, data.DefaultModifiers );
            this.Bindings[bind] = binding;
            this.BindingsByContext[data.InputContext].Add( binding );
        }
    }

    #region per frame
    public void CheckKeys() {
        Game game = Game.Instance;
        game.ClearKeyDowns();
        for ( int i = 0; i < game.ActiveKeyboardKeyCodes.Length; i++ )
            game.ActiveKeyboardKeyCodes[i] = Input.GetKey( (KeyCode)i );
        EventModifiers held = GetHeldModifiers();
        // Every held bind is logged before any acts, so a bind sees the binds held with it.
        List<KeyBind> pressed = new List<KeyBind>();
        foreach ( InputKeyBinding binding in this.Bindings.Values ) {
            if ( binding.Key == KeyCode.None || !ActiveInputContexts[(int)binding.InputContext] || !Input.GetKey( binding.Key ) ) continue;
            // A modifier key is a bind of its own; any other key needs its modifiers held, and fires
            // while other binds' modifiers are held too (a control group's number while Ctrl sets it).
            if ( !IsModifierKey( binding.Key ) && ( binding.Modifiers & ~held ) != 0 ) continue;
            game.LogKeyDown( binding.Bind );
            if ( Input.GetKeyDown( binding.Key ) ) pressed.Add( binding.Bind );
        }
        foreach ( KeyBind bind in pressed )
            game.OnKeyDownFirst( bind );
        // Menu items that stand for a bind were clicked during the last GUI frame.
        foreach ( KeyBind bind in game.KeyBindsActivatedByGUIAliasLastFrame ) {
            game.LogKeyDown( bind );
            game.OnKeyDownFirst( bind );
        }
        game.KeyBindsActivatedByGUIAliasLastFrame.Clear();
    }

    /// <summary>
    /// Called by OnGUI for each key event; true means the event was taken here.
    /// </summary>
    public static bool CheckOnGUIEventOverrides() {
        if ( BindingBeingEdited == null ) return false;
        Event current = Event.current;
        if ( current.type == EventType.KeyDown && current.keyCode != KeyCode.None && !IsModifierKey( current.keyCode ) ) {
            BindingBeingEdited.Key = current.keyCode;
            BindingBeingEdited.Modifiers = current.modifiers & ( EventModifiers.Control | EventModifiers.Alt | EventModifiers.Shift );
            BindingBeingEdited = null;
            Game.Instance.GameSettings.SaveToDisk();
        }
        current.type = EventType.Used;
        return true;
    }

    private static EventModifiers GetHeldModifiers() {
        EventModifiers held = EventModifiers.None;
        if ( Input.GetKey( KeyCode.LeftControl ) || Input.GetKey( KeyCode.RightControl ) ) held |= EventModifiers.Control;
        if ( Input.GetKey( KeyCode.LeftAlt ) || Input.GetKey( KeyCode.RightAlt ) ) held |= EventModifiers.Alt;
        if ( Input.GetKey( KeyCode.LeftShift ) || Input.GetKey( KeyCode.RightShift ) ) held |= EventModifiers.Shift;
        return held;
    }

    private static bool IsModifierKey( KeyCode Key ) {
        switch ( Key ) {
            case KeyCode.LeftControl: case KeyCode.RightControl:
            case KeyCode.LeftAlt: case KeyCode.RightAlt:
            case KeyCode.LeftShift: case KeyCode.RightShift:
                return true;
        }
        return false;
    }
    #endregion

    #region settings file
    // One "Binding=Bind,Key,Modifiers" line per bind.
    public void WriteBindings( StringBuilder Builder ) {
        foreach ( InputKeyBinding binding in this.Bindings.Values )
            Builder.Append( "Binding=" ).Append( binding.Bind ).Append( ',' ).Append( binding.Key ).Append( ',' ).Append( (int)binding.Modifiers ).Append( '\n' );
    }

    public void ReadBinding( string Value ) {
        string[] parts = Value.Split( ',' );
        InputKeyBinding binding = this.Bindings[(KeyBind)Enum.Parse( typeof( KeyBind ), parts[0] )];
        binding.Key = (KeyCode)Enum.Parse( typeof( KeyCode ), parts[1] );
        binding.Modifiers = (EventModifiers)Convert.ToInt32( parts[2] );
    }
    #endregion
}
