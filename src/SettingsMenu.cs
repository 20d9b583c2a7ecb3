/*
 * Builds one control for each game setting from a pair of getter and setter lambdas. Each
 * AddSettingToggle or AddSettingNumber call creates the control and records a load action and a
 * save action, both of which capture it. SubclassPreShow runs every load action to copy
 * GameSettings into the controls. The Save button runs every save action and then writes the
 * settings to disk. Controls are laid out in three columns of toggles and one of numbers, with the
 * buttons in a row below them.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Edits the game settings the code reads: on/off settings as toggles and numbers in textboxes.
/// The controls are filled from the settings each time the menu opens; Save writes them back and
/// saves the settings to disk, Cancel leaves the settings as they were.
/// </summary>
public class SettingsMenu : AbstractZenmevelWindow
{
    public static SettingsMenu Instance = new SettingsMenu();

    /// <summary>
    /// One entry per setting control, in the order the controls were created.
    /// </summary>
    private readonly List<Action> loadActions = new List<Action>();
    /// <summary>
    /// These run in step with loadActions, but only the Save button runs them; no other path writes
    /// the edits into GameSettings.
    /// </summary>
    private readonly List<Action> saveActions = new List<Action>();

    private SettingsMenu() : base( WindowOrderTier.Bottom )
    {
        this.AllowsDragging = false;
        this.SuppressesGameHUD = true;
    }

    /// <summary>
    /// There is no per-game state to reset, because the controls are refilled from GameSettings.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue( "MainMen_btnSetting" );
        // Each label is looked up under 'Settings_' plus the name given here, so every name must
        // have a matching language entry.
        this.AddSettingToggle( "DisableSound", s => s.DisableSound, ( s, v ) => s.DisableSound = v );
        this.AddSettingToggle( "DisableMusic", s => s.DisableMusic, ( s, v ) => s.DisableMusic = v );
        this.AddSettingToggle( "KeepPlayingMusicWhilePaused", s => s.KeepPlayingMusicWhilePaused, ( s, v ) => s.KeepPlayingMusicWhilePaused = v );
        this.AddSettingToggle( "IsFullscreen", s => s.IsFullscreen, ( s, v ) => s.IsFullscreen = v );
        this.AddSettingToggle( "UseVSync", s => s.UseVSync, ( s, v ) => s.UseVSync = v );
        this.AddSettingToggle( "AllowEdgePanning", s => s.AllowEdgePanning, ( s, v ) => s.AllowEdgePanning = v );
        this.AddSettingToggle( "ReversePanSpeed", s => s.ReversePanSpeed, ( s, v ) => s.ReversePanSpeed = v );
        this.AddSettingToggle( "ReverseZoomSpeed", s => s.ReverseZoomSpeed, ( s, v ) => s.ReverseZoomSpeed = v );
        this.AddSettingToggle( "ZoomInHotkeysCenterOnCursor", s => s.ZoomInHotkeysCenterOnCursor, ( s, v ) => s.ZoomInHotkeysCenterOnCursor = v );
        this.AddSettingToggle( "RestoreZoomWhenActivatingControlGroup", s => s.RestoreZoomWhenActivatingControlGroup, ( s, v ) => s.RestoreZoomWhenActivatingControlGroup = v );
        this.AddSettingToggle( "DisableHoldShiftToMultiPlace", s => s.DisableHoldShiftToMultiPlace, ( s, v ) => s.DisableHoldShiftToMultiPlace = v );
        this.AddSettingToggle( "DisablePauseOnLostFocus", s => s.DisablePauseOnLostFocus, ( s, v ) => s.DisablePauseOnLostFocus = v );
        this.AddSettingToggle( "DisableDangerousEventAutoPause", s => s.DisableDangerousEventAutoPause, ( s, v ) => s.DisableDangerousEventAutoPause = v );
        this.AddSettingToggle( "UseTBSFriendlyPause", s => s.UseTBSFriendlyPause, ( s, v ) => s.UseTBSFriendlyPause = v );
        // Starts the second column; the toggles above make up the first.
        this.EndLayoutColumnAndStartAnother();
        this.AddSettingToggle( "ShowScoreByDefault", s => s.ShowScoreByDefault, ( s, v ) => s.ShowScoreByDefault = v );
        this.AddSettingToggle( "ShowFPSInChatLog", s => s.ShowFPSInChatLog, ( s, v ) => s.ShowFPSInChatLog = v );
        this.AddSettingToggle( "ShowStrengthInsteadOfShipCountsInResourceBar", s => s.ShowStrengthInsteadOfShipCountsInResourceBar, ( s, v ) => s.ShowStrengthInsteadOfShipCountsInResourceBar = v );
        this.AddSettingToggle( "ShowBuildMenuForModularShipsInsteadOfShipDesignButton", s => s.ShowBuildMenuForModularShipsInsteadOfShipDesignButton, ( s, v ) => s.ShowBuildMenuForModularShipsInsteadOfShipDesignButton = v );
        this.AddSettingToggle( "ShowMinimapBoxOnTopOfShipBlips", s => s.ShowMinimapBoxOnTopOfShipBlips, ( s, v ) => s.ShowMinimapBoxOnTopOfShipBlips = v );
        this.AddSettingToggle( "ShowShipRechargeBars", s => s.ShowShipRechargeBars, ( s, v ) => s.ShowShipRechargeBars = v );
        this.AddSettingToggle( "HideShipBarsInFarZoom", s => s.HideShipBarsInFarZoom, ( s, v ) => s.HideShipBarsInFarZoom = v );
        this.AddSettingToggle( "AlwaysShowPlanetNames", s => s.AlwaysShowPlanetNames, ( s, v ) => s.AlwaysShowPlanetNames = v );
        this.AddSettingToggle( "AlwaysDisplayWormholeNamesTopmost", s => s.AlwaysDisplayWormholeNamesTopmost, ( s, v ) => s.AlwaysDisplayWormholeNamesTopmost = v );
        this.AddSettingToggle( "OmitMarkINumerals", s => s.OmitMarkINumerals, ( s, v ) => s.OmitMarkINumerals = v );
        this.AddSettingToggle( "HideShots", s => s.HideShots, ( s, v ) => s.HideShots = v );
        this.AddSettingToggle( "HideExplosions", s => s.HideExplosions, ( s, v ) => s.HideExplosions = v );
        this.AddSettingToggle( "DisableBoostLines", s => s.DisableBoostLines, ( s, v ) => s.DisableBoostLines = v );
        this.AddSettingToggle( "DisableForceFieldRotation", s => s.DisableForceFieldRotation, ( s, v ) => s.DisableForceFieldRotation = v );
        // Starts the third column of toggles.
        this.EndLayoutColumnAndStartAnother();
        this.AddSettingToggle( "DisableGravWellDisplay", s => s.DisableGravWellDisplay, ( s, v ) => s.DisableGravWellDisplay = v );
        this.AddSettingToggle( "DisablePlanetDisplay", s => s.DisablePlanetDisplay, ( s, v ) => s.DisablePlanetDisplay = v );
        this.AddSettingToggle( "DisableJunkRockDisplay", s => s.DisableJunkRockDisplay, ( s, v ) => s.DisableJunkRockDisplay = v );
        this.AddSettingToggle( "DisableNebulae", s => s.DisableNebulae, ( s, v ) => s.DisableNebulae = v );
        this.AddSettingToggle( "DisableStarfields", s => s.DisableStarfields, ( s, v ) => s.DisableStarfields = v );
        this.AddSettingToggle( "ReduceVisualStimulation", s => s.ReduceVisualStimulation, ( s, v ) => s.ReduceVisualStimulation = v );
        this.AddSettingToggle( "DisableNewTitleScreen", s => s.DisableNewTitleScreen, ( s, v ) => s.DisableNewTitleScreen = v );
        this.AddSettingToggle( "KeepAutosaves", s => s.KeepAutosaves, ( s, v ) => s.KeepAutosaves = v );
        this.AddSettingToggle( "SuppressMidgameMemoryTrimming", s => s.SuppressMidgameMemoryTrimming, ( s, v ) => s.SuppressMidgameMemoryTrimming = v );
        this.AddSettingToggle( "OnlyDoDirectDraws", s => s.OnlyDoDirectDraws, ( s, v ) => s.OnlyDoDirectDraws = v );
        this.AddSettingToggle( "DestroyMaterialsBetweenFrames", s => s.DestroyMaterialsBetweenFrames, ( s, v ) => s.DestroyMaterialsBetweenFrames = v );
        this.AddSettingToggle( "EnableAdvancedLogging", s => s.EnableAdvancedLogging, ( s, v ) => s.EnableAdvancedLogging = v );
        this.AddSettingToggle( "EnableReinforcementLogging", s => s.EnableReinforcementLogging, ( s, v ) => s.EnableReinforcementLogging = v );
        this.AddSettingToggle( "EnableEdgeScrollingDebugging", s => s.EnableEdgeScrollingDebugging, ( s, v ) => s.EnableEdgeScrollingDebugging = v );
        // The numeric settings get a column of their own, each one a label beside an integer-only
        // textbox.
        this.EndLayoutColumnAndStartAnother();
        this.AddSettingNumber( "AutosaveInterval", s => s.AutosaveInterval, ( s, v ) => s.AutosaveInterval = v );
        this.AddSettingNumber( "NetworkPort", s => s.NetworkPort, ( s, v ) => s.NetworkPort = v );
        this.AddSettingNumber( "NebulaAlpha", s => s.NebulaAlpha, ( s, v ) => s.NebulaAlpha = v );
        this.AddSettingNumber( "MaxLoadingThreads", s => s.MaxLoadingThreads, ( s, v ) => s.MaxLoadingThreads = v );
        this.AddSettingNumber( "IconGroupingDistance", s => s.IconGroupingDistance, ( s, v ) => s.IconGroupingDistance = v );
        // Closes the columns so the buttons sit in a single row beneath them.
        this.EndLayoutHorizontalSectionAndStartAnother();
        this.BeginRow();
        this.AddButton( 200, 26, Language.Current.GetValue( "ViewControls" ), delegate
        {
            // No save action runs on this path, so any edits are not applied before the bindings
            // menu replaces this one.
            this.ShouldBeDrawnNextGUIFrame = false;
            InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        } );
        this.AddButton( 200, 26, Language.Current.GetValue( "Cancel" ), delegate
        {
            // Only hides the window; GameSettings keeps its old values because no save action ran.
            this.ShouldBeDrawnNextGUIFrame = false;
        } );
        this.AddButton( 200, 26, Language.Current.GetValue( "Save" ), delegate
        {
            // Copies every control back into GameSettings before SaveToDisk, so the file gets the
            // new values; swapping the two steps would save the old ones.
            foreach ( Action save in this.saveActions )
                save();
            Game.Instance.GameSettings.SaveToDisk();
            this.ShouldBeDrawnNextGUIFrame = false;
        } );
        this.EndRow();
        this.SetFromControls();
    }

    /// <summary>
    /// Both lambdas capture this toggle, so each load and save action stays tied to its own
    /// control.
    /// </summary>
    private void AddSettingToggle( string Name, Func<GameSettings, bool> Get, Action<GameSettings, bool> Set )
    {
        // The toggle has no change handler, since its value is read only when Save runs.
        ZenmevelToggle toggle = this.AddToggle( 330, 20, Language.Current.GetValue( "Settings_" + Name ), null );
        this.loadActions.Add( () => toggle.SetIsOn( Get( Game.Instance.GameSettings ) ) );
        this.saveActions.Add( () => Set( Game.Instance.GameSettings, toggle.GetIsOn() ) );
    }

    private void AddSettingNumber( string Name, Func<GameSettings, int> Get, Action<GameSettings, int> Set )
    {
        this.BeginRow();
        this.AddLabel( 200, 20, Language.Current.GetValue( "Settings_" + Name ) );
        ZenmevelTextbox textbox = this.AddTextbox( 80, 26, "" );
        textbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
        this.EndRow();
        // Shows the stored value as decimal text.
        this.loadActions.Add( () => textbox.SetText( Get( Game.Instance.GameSettings ).ToString() ) );
        // Reads the text only at save time, so GameSettings gets the number only when Save runs.
        this.saveActions.Add( () => Set( Game.Instance.GameSettings, int.Parse( textbox.GetText() ) ) );
    }

    protected override void SubclassPreShow()
    {
        // Replaces whatever the controls hold, including edits left behind by Cancel, with the
        // stored values.
        foreach ( Action load in this.loadActions )
            load();
    }

    protected override bool SubclassPreRender()
    {
        // Recentres each time the window prepares to render, so it follows changes to the screen
        // size.
        this.CenterWindow();
        return true;
    }
}
