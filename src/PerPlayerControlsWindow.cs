/*
 * Builds a window of player settings where every control is tied to one settings field by a getter
 * and setter pair. SubclassInit registers each control: its setter goes through SyncSettings,
 * which edits a copy of the local player's settings and requests a game command, and its getter is
 * wrapped into a load action. Refresh runs every load action, so the controls show what the
 * settings currently hold, then lists the shown ships' names. Refresh runs when the window is
 * shown, when ShowFor is called while it is visible, on tech unlocks, and on settings syncs after
 * initialization.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The local player's own galaxy-wide controls, as toggles and number fields. A change is sent as a
/// SyncPlayerGlobalSettings command, so it takes effect when the simulation applies it; the
/// controls are refilled whenever the player's settings are synced. The window also lists the ships
/// it was opened for, for ship design or champion unlocks.
/// </summary>
public class PerPlayerControlsWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// Single shared instance; the private constructor keeps other code from making more.
    /// </summary>
    public static PerPlayerControlsWindow Instance = new PerPlayerControlsWindow();

    /// <summary>
    /// One closure per control, added in SubclassInit; each reads the local player's settings when
    /// it runs, not when it is added, and pushes that value into its control.
    /// </summary>
    private readonly List<Action> loadActions = new List<Action>();
    /// <summary>
    /// Ships passed to ShowFor, replaced on each call and emptied for a new game; their short names
    /// fill shownShipsLabel.
    /// </summary>
    private readonly List<ForegroundObject> shownShips = new List<ForegroundObject>();
    /// <summary>
    /// Null until SubclassInit creates it, so Refresh cannot run before then.
    /// </summary>
    private ZenmevelLabel shownShipsLabel = null;

    private PerPlayerControlsWindow() : base( WindowOrderTier.Bottom )
    {
        this.AllowsDragging = false;
        this.SuppressesGameHUD = true;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        // Drops ships from the previous game so the label does not list them.
        this.shownShips.Clear();
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue( "GameButton_OpenPerPlayerControlsWindow" );
        this.AddSettingToggle( "AllowTeamControlOfShips", s => s.AllowTeamControlOfShips, ( s, v ) => s.AllowTeamControlOfShips = v );
        this.AddSettingToggle( "AllowAllyRebuildersToRebuildMyRemains", s => s.AllowAllyRebuildersToRebuildMyRemains, ( s, v ) => s.AllowAllyRebuildersToRebuildMyRemains = v );
        this.AddSettingToggle( "AutoBuildEnergyCollector", s => s.AutoBuildEnergyCollector, ( s, v ) => s.AutoBuildEnergyCollector = v );
        this.AddSettingToggle( "AutoFRDEngineers", s => s.AutoFRDEngineers, ( s, v ) => s.AutoFRDEngineers = v );
        this.AddSettingToggle( "AutoFRDMilitary", s => s.AutoFRDMilitary, ( s, v ) => s.AutoFRDMilitary = v );
        this.AddSettingToggle( "AutoFRDRebuilders", s => s.AutoFRDRebuilders, ( s, v ) => s.AutoFRDRebuilders = v );
        this.AddSettingToggle( "AutoTargetCarriers", s => s.AutoTargetCarriers, ( s, v ) => s.AutoTargetCarriers = v );
        this.AddSettingToggle( "EngineersDoNotAutoAssistAllies", s => s.EngineersDoNotAutoAssistAllies, ( s, v ) => s.EngineersDoNotAutoAssistAllies = v );
        this.AddSettingToggle( "EngineersDoNotAutoAssistLowPowerShips", s => s.EngineersDoNotAutoAssistLowPowerShips, ( s, v ) => s.EngineersDoNotAutoAssistLowPowerShips = v );
        this.AddSettingToggle( "EngineersDoNotAutoAssistQueues", s => s.EngineersDoNotAutoAssistQueues, ( s, v ) => s.EngineersDoNotAutoAssistQueues = v );
        this.AddSettingToggle( "EngineersPreferNonMilitary", s => s.EngineersPreferNonMilitary, ( s, v ) => s.EngineersPreferNonMilitary = v );
        this.AddSettingToggle( "FRDLimitedTo80000", s => s.FRDLimitedTo80000, ( s, v ) => s.FRDLimitedTo80000 = v );
        this.AddSettingToggle( "HarvesterAutobuildIgnoresCloakedShips", s => s.HarvesterAutobuildIgnoresCloakedShips, ( s, v ) => s.HarvesterAutobuildIgnoresCloakedShips = v );
        this.AddSettingToggle( "IsShipMovementGrouped", s => s.IsShipMovementGrouped, ( s, v ) => s.IsShipMovementGrouped = v );
        this.AddSettingToggle( "MRSRepairedShipsStayAtMRS", s => s.MRSRepairedShipsStayAtMRS, ( s, v ) => s.MRSRepairedShipsStayAtMRS = v );
        // Splits the controls into three columns: fifteen toggles, fifteen more toggles, then
        // eight number fields.
        this.EndLayoutColumnAndStartAnother();
        this.AddSettingToggle( "MakeCloakerStarshipsBrave", s => s.MakeCloakerStarshipsBrave, ( s, v ) => s.MakeCloakerStarshipsBrave = v );
        this.AddSettingToggle( "MakeEnclaveStarshipsBrave", s => s.MakeEnclaveStarshipsBrave, ( s, v ) => s.MakeEnclaveStarshipsBrave = v );
        this.AddSettingToggle( "MakeFormationOffsetsSticky", s => s.MakeFormationOffsetsSticky, ( s, v ) => s.MakeFormationOffsetsSticky = v );
        this.AddSettingToggle( "MakeMobileSpaceDocksBrave", s => s.MakeMobileSpaceDocksBrave, ( s, v ) => s.MakeMobileSpaceDocksBrave = v );
        this.AddSettingToggle( "MakeMultiPlanetFRDPatrol", s => s.MakeMultiPlanetFRDPatrol, ( s, v ) => s.MakeMultiPlanetFRDPatrol = v );
        this.AddSettingToggle( "MakeScoutsBrave", s => s.MakeScoutsBrave, ( s, v ) => s.MakeScoutsBrave = v );
        this.AddSettingToggle( "MobileTractorsRally", s => s.MobileTractorsRally, ( s, v ) => s.MobileTractorsRally = v );
        this.AddSettingToggle( "NoEvadeBehaviorOnFriendlyPlanets", s => s.NoEvadeBehaviorOnFriendlyPlanets, ( s, v ) => s.NoEvadeBehaviorOnFriendlyPlanets = v );
        this.AddSettingToggle( "NoRallyingToAlliedRallyPost", s => s.NoRallyingToAlliedRallyPost, ( s, v ) => s.NoRallyingToAlliedRallyPost = v );
        this.AddSettingToggle( "NonMilitaryDoesNotRallyToRallyPost", s => s.NonMilitaryDoesNotRallyToRallyPost, ( s, v ) => s.NonMilitaryDoesNotRallyToRallyPost = v );
        this.AddSettingToggle( "NonSniperFocusFire", s => s.NonSniperFocusFire, ( s, v ) => s.NonSniperFocusFire = v );
        this.AddSettingToggle( "SniperFocusFire", s => s.SniperFocusFire, ( s, v ) => s.SniperFocusFire = v );
        this.AddSettingToggle( "PauseAllConstructors", s => s.PauseAllConstructors, ( s, v ) => s.PauseAllConstructors = v );
        this.AddSettingToggle( "PreventGalaxyAutoBuildOnAllyPlanets", s => s.PreventGalaxyAutoBuildOnAllyPlanets, ( s, v ) => s.PreventGalaxyAutoBuildOnAllyPlanets = v );
        this.AddSettingToggle( "ReclaimedShipsRallyToRallyPost", s => s.ReclaimedShipsRallyToRallyPost, ( s, v ) => s.ReclaimedShipsRallyToRallyPost = v );
        this.EndLayoutColumnAndStartAnother();
        this.AddSettingNumber( "AutoBuildEngineerI", s => s.AutoBuildEngineerI, ( s, v ) => s.AutoBuildEngineerI = v );
        this.AddSettingNumber( "AutoBuildEngineerII", s => s.AutoBuildEngineerII, ( s, v ) => s.AutoBuildEngineerII = v );
        this.AddSettingNumber( "AutoBuildEngineerIII", s => s.AutoBuildEngineerIII, ( s, v ) => s.AutoBuildEngineerIII = v );
        this.AddSettingNumber( "AutoBuildRebuilder", s => s.AutoBuildRebuilder, ( s, v ) => s.AutoBuildRebuilder = v );
        this.AddSettingNumber( "AutoBuildMatterConverter", s => s.AutoBuildMatterConverter, ( s, v ) => s.AutoBuildMatterConverter = v );
        this.AddSettingNumber( "EnergyBufferToMaintain", s => s.EnergyBufferToMaintain, ( s, v ) => s.EnergyBufferToMaintain = v );
        this.AddSettingNumber( "EngineersDoNotAutoAssistSelfBuildingProjectsThisLarge", s => s.EngineersDoNotAutoAssistSelfBuildingProjectsThisLarge, ( s, v ) => s.EngineersDoNotAutoAssistSelfBuildingProjectsThisLarge = v );
        this.AddSettingNumber( "UseAutoRetreatBehaviorForShipsWithAtLeastThisRange", s => s.UseAutoRetreatBehaviorForShipsWithAtLeastThisRange, ( s, v ) => s.UseAutoRetreatBehaviorForShipsWithAtLeastThisRange = v );
        // Starts a new section below the columns for the ship-name label and the Close button.
        this.EndLayoutHorizontalSectionAndStartAnother();
        this.shownShipsLabel = this.AddLabel( 660, 40, "" );
        this.AddButton( 200, 26, Language.Current.GetValue( "Close" ), delegate
        {
            // Hides the window; ShowFor sets this back to true.
            this.ShouldBeDrawnNextGUIFrame = false;
        } );
        this.SetFromControls();
    }

    private void AddSettingToggle( string Name, Func<PlayerGalaxySettings, bool> Get, Action<PlayerGalaxySettings, bool> Set )
    {
        // The label key is the field name with a prefix, so AutoFRDMilitary looks up
        // PlayerGalaxySettings_AutoFRDMilitary. A click does not write the stored settings; it
        // only requests a command, and the toggle is set from the stored settings again on the
        // next Refresh.
        ZenmevelToggle toggle = this.AddToggle( 330, 20, Language.Current.GetValue( "PlayerGalaxySettings_" + Name ), delegate( bool NewValue )
        {
            SyncSettings( s => Set( s, NewValue ) );
            return true;
        } );
        // Looks up the local player each time it runs, so the toggle follows whichever settings
        // are current at Refresh.
        this.loadActions.Add( () => toggle.SetIsOn( Get( Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).GalaxySettings ) ) );
    }

    private void AddSettingNumber( string Name, Func<PlayerGalaxySettings, int> Get, Action<PlayerGalaxySettings, int> Set )
    {
        this.BeginRow();
        this.AddLabel( 200, 20, Language.Current.GetValue( "PlayerGalaxySettings_" + Name ) );
        ZenmevelTextbox textbox = this.AddTextbox( 80, 26, "" );
        textbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
        this.EndRow();
        // Ignores NewValue and parses the box's whole current text, sending that as the new
        // setting; typing 250 sends 250.
        textbox.OnChangeDelegate = ( OldValue, NewValue ) => SyncSettings( s => Set( s, int.Parse( textbox.GetText() ) ) );
        // Writes the stored number back as text, so 250 becomes "250", replacing whatever was
        // typed.
        this.loadActions.Add( () => textbox.SetText( Get( Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).GalaxySettings ).ToString() ) );
    }

    private static void SyncSettings( Action<PlayerGalaxySettings> Change )
    {
        Player player = Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor );
        // The change is made on the object GetCopy returns, not on player.GalaxySettings, and all
        // of it is serialized, so one changed control sends every setting as that object holds it.
        PlayerGalaxySettings copyOfGalaxySettings = player.GalaxySettings.GetCopy();
        Change( copyOfGalaxySettings );
        GameCommand command = GameCommand.Create( GameCommandType.SyncPlayerGlobalSettings, false );
        // The command carries the player's number with the serialized settings, so whoever applies
        // it knows whose settings they are.
        command.Fill( new object[] { player.Number, copyOfGalaxySettings.SerializeToString() } );
        Game.Instance.RequestGameCommand( command );
    }

    private void Refresh()
    {
        // Runs the loaders in registration order, so each control shows the stored value even
        // where a requested change has not yet been applied.
        foreach ( Action load in this.loadActions )
            load();
        string shipNames = "";
        // Joins short names with a comma and space: ships named A and B give "A, B"; an empty list
        // gives an empty label.
        foreach ( ForegroundObject ship in this.shownShips )
            shipNames += ( shipNames == "" ? "" : ", " ) + ship.UnitData.Immutable.ShortName;
        this.shownShipsLabel.SetText( shipNames );
    }

    /// <summary>
    /// Both public entry points pass their list straight to ShowFor, so the window is shown the
    /// same way for either.
    /// </summary>
    public void ShowShipDesignFor( List<ForegroundObject> Ships )
    {
        this.ShowFor( Ships );
    }

    public void ShowChampionUnlocks( List<ForegroundObject> Champions )
    {
        this.ShowFor( Champions );
    }

    private void ShowFor( List<ForegroundObject> Ships )
    {
        // Copies the list's elements, so later changes to the caller's list do not reach the
        // label.
        this.shownShips.Clear();
        this.shownShips.AddRange( Ships );
        // A visible window is refreshed here at once; a hidden one is left to SubclassPreShow when
        // it is next shown.
        if ( this.ShouldBeDrawnNextGUIFrame )
            this.Refresh();
        this.ShouldBeDrawnNextGUIFrame = true;
    }

    public void NotifyOfNewlyUnlockedTech()
    {
        this.Refresh();
    }

    public void NotifyOfSyncPlayerGlobalSettingsOnCurrentLocalPlayer()
    {
        // Before SubclassInit has run, loadActions is empty and shownShipsLabel is null, so
        // Refresh would fail at SetText.
        if ( this.HasInitialized )
            this.Refresh();
    }

    protected override void SubclassPreShow()
    {
        // Reloads every control just before showing, so values changed while hidden are displayed.
        this.Refresh();
    }

    protected override bool SubclassPreRender()
    {
        // Recentres on every pre-render pass, so the window stays centred even if its size or the
        // screen changes.
        this.CenterWindow();
        return true;
    }
}
