/*
 * Shows a centred progress label while the game loads items or runs a multi-stage process.
 * PerformPreGUILogic decides each frame whether the window should appear, and keeps it hidden
 * while certain other windows are up. SubclassPreRender then updates the label. It caches the last
 * process, step, message and item count it showed, so the text is rebuilt only when one of them
 * changes.
 */
using System;

using UnityEngine;
public class LoadingWindow : AbstractZenmevelWindow
{
    public static LoadingWindow Instance = new LoadingWindow();
    private ZenmevelLabel label;
    /// <summary>
    /// Holds the visibility decision made before other windows are checked, so it stays true while
    /// a blocking window hides this one.
    /// </summary>
    public bool WouldBeShownIfNotBlocked = false;
    private MultiStageProcessType lastMultiStageProcess = MultiStageProcessType.None;
    private int lastMultiStageProcessStep = -1;
    private String lastLabelText = "";
    private int lastRemainingItems = 0;
    private LoadingWindow()
        : base( WindowOrderTier.Bottom )
    {
        this.IsInterruptWindow = true;
        this.IsCenteredDarkness = true;
        this.IsPaletteStyleWindow = true;
    }
    protected override void SubclassReinitializeForNewGame()
    {
    }
    protected override void SubclassInit()
    {
        this.label = this.AddLabel( 450, 75, "" );
        this.IsAlwaysOnTop = true;
        this.CanBeAutoClosed = false;
        this.SetFromControls();
        this.CenterWindow();
    }
    protected override void SubclassPreShow()
    {
        this.label.SetText( "", FontType.LightNormal );
        this.SetFromControls();
    }

    public override void PerformPreGUILogic()
    {
        int remainingItems = Game.Instance.RemainingItems;
        // The window is shown when a multi-stage process is running, when more than 100 items
        // remain, or when any items remain at GameStart. For example, 50 items with no process
        // outside GameStart hides it, while 150 items shows it.
        if ( !( Game.Instance.CurrentMultiStageProcess == MultiStageProcessType.None && remainingItems <= 100 ) ||
                ( remainingItems > 0 && Game.Instance.RunStatus == RunStatus.GameStart ) )
            this.WouldBeShownIfNotBlocked = true;
        else
            this.WouldBeShownIfNotBlocked = false;

        // If any of these four windows is being drawn, the loading window is suppressed for this
        // frame.
        if ( ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame || LicenseKeysWindow.Instance.ShouldBeDrawnNextGUIFrame || ProfileMenu.Instance.ShouldBeDrawnNextGUIFrame ||
                ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame )
            this.ShouldBeDrawnNextGUIFrame = false;
        else
            this.ShouldBeDrawnNextGUIFrame = this.WouldBeShownIfNotBlocked;
    }
    protected override bool SubclassPreRender()
    {
        if ( Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None )
        {
            // The label is rebuilt only when the message, process or step changes, so Debug.Log
            // gets one line per change rather than one per frame.
            if ( this.lastLabelText != Game.Instance.CurrentMultiStageProcessMessage ||
                    this.lastMultiStageProcess != Game.Instance.CurrentMultiStageProcess ||
                    this.lastMultiStageProcessStep != Game.Instance.CurrentMultiStageProcessStep )
            {
                this.lastLabelText = Game.Instance.CurrentMultiStageProcessMessage;
                this.lastMultiStageProcess = Game.Instance.CurrentMultiStageProcess;
                this.lastMultiStageProcessStep = Game.Instance.CurrentMultiStageProcessStep;
                string flag = this.lastLabelText + "\n" + this.lastMultiStageProcess + " (" + this.lastMultiStageProcessStep + " - " + DateTime.Now + ")";
                Debug.Log( flag );
                this.label.SetText( flag, FontType.LightNormal );
            }
        }
        else if ( Game.Instance.RemainingItems > 0 && this.lastRemainingItems != Game.Instance.RemainingItems )
        {
            this.label.SetText( Language.Current.GetValue( "Start_Loading" ) + Game.Instance.RemainingItems, FontType.LightNormal );
        }
        // Updated every frame, including while a process runs. As a result, the item count label
        // is rewritten only when the count differs from the previous frame.
        this.lastRemainingItems = Game.Instance.RemainingItems;
        this.CenterWindow();
        return true;
    }
}
