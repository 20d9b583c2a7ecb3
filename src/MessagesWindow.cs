/*
 * Shows recent local messages, plus an optional FPS and draw-call line, in a scrolling text panel
 * at the top right of the screen. PerformPreGUILogic rebuilds the static messageTextLines list on
 * each call from ZenmevelGUIManager.Instance.LocalMessages, drops any message past its ten-second
 * display window, and hides the window when the list ends up empty. SubclassPreRender then sizes
 * the panel to its text, capped at 115 pixels tall, places it, and hands the same list to the
 * button set. During a tutorial, clicking a line can forward an Enter-key event to that tutorial.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmevel.Universal;
using Zenmevel.HotM.ExternalVis;

/// <summary>
/// Handles drawing the "messages" (usually pertaining to clicking on things) in the upper right.
/// </summary>
public class MessagesWindow : AbstractZenmevelWindow
{
    public static MessagesWindow Instance = new MessagesWindow();
    /// <summary>
    /// The text-line set that displays messageTextLines; only SubclassPreRender gives it items.
    /// </summary>
    private ZenmevelButtonTextlineSet buttonSet = null;
    /// <summary>
    /// One reusable line with two uses: the FPS readout when that setting is on, and otherwise a
    /// blank placeholder when there are no messages.
    /// </summary>
    private static TextLine fpsDisplayLine;
    /// <summary>
    /// Static and shared; filled in PerformPreGUILogic, read in SubclassPreRender, and cleared for
    /// a new game.
    /// </summary>
    private static readonly List<TextLine> messageTextLines = new List<TextLine>();

    private MessagesWindow() : base( WindowOrderTier.Bottom )
    {
        IsPaletteStyleWindow = true;
        AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        MessagesWindow.messageTextLines.Clear();
    }

    protected override void SubclassInit()
    {
        buttonSet = AddButtonTextlineSet( 300, 115, null,
                                          delegate ( TextLine Item, bool IsDoubleClick )
                                          {
                                              if ( Game.Instance == null )
                                                  return;

                                              // During a tutorial, clicking a line whose
                                              // Descriptor is "E" counts as pressing Enter for
                                              // that tutorial.
                                              if ( Game.Instance.CurrentTutorial != null
                                                   && Item.Descriptor == "E" )
                                                  Game.Instance.CurrentTutorial.OnEnterKeyPressed();

                                              if ( ZenmevelMouseInput.NonGUIInstance.ForGUI_GetClickType() == ClickType.Left )
                                              {
                                              }
                                              else if ( ZenmevelMouseInput.NonGUIInstance.ForGUI_GetClickType() == ClickType.Right )
                                              {
                                              }
                                          },
                                          delegate ( TextLine Item )
                                          {
                                              ZenmevelGUIContent returnValue = ZenmevelGUIContent.GetNextFree();
                                              // The displayed text is the line's text followed by
                                              // AddedText, which carries the debug countdown when
                                              // debug output is on.
                                              returnValue.Text = Item.DrawnText + Item.AddedText;
                                              returnValue.TextMainColor = Item.InnerColor;
                                              returnValue.TextFont = Item.DrawnFontType;
                                              return returnValue;
                                          } );
        buttonSet.SetItemMouseoverDelegate( delegate ( TextLine Item )
                                            {
                                                // The tooltip repeats the same combined text.
                                                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Item.DrawnText + Item.AddedText, TooltipLinePriorityType.Normal );
                                            } );
        buttonSet.AlwaysShowScrollbar = true;
        buttonSet.CenterTextHorizontally = false;
        buttonSet.SetGetGUIStyleForItemDelegate( delegate ( TextLine a )
                                                 {
                                                     // Every line is drawn with custom style index 1 of
                                                     // the current skin.
                                                     return MainCameraLogic.Instance.CurrentSkin.customStyles[1];
                                                 } );
        SetFromControls();
    }

    public void ResetScrollPosition()
    {
        if ( buttonSet != null )
            buttonSet.ResetScrollPosition();
    }

    public override void PerformPreGUILogic()
    {
        if ( Game.Instance == null
             || Game.Instance.InLobby
             || Game.Instance.IsExportingUnitRelativeChart
             || Game.Instance.RunStatus == RunStatus.GameStart
             || ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow()
             || Game.Instance.ActiveKeyBinds[(int)KeyBind.HUDToggle] )
        {
            ShouldBeDrawnNextGUIFrame = false;
        }
        else
        {
            // In galaxy view with no tutorial, a window that is already hidden returns here,
            // leaving the list as it was and the window hidden.
            if ( Game.Instance.ShowGalaxyView
                 && !this.ShouldBeDrawnNextGUIFrame
                 && Game.Instance.CurrentTutorial == null )
                return;

            MessagesWindow.messageTextLines.Clear();
            // Lines are gathered only outside galaxy view or during a tutorial, and only with the
            // HUD enabled; otherwise the list stays empty and the window hides below.
            if ( ( !Game.Instance.ShowGalaxyView || Game.Instance.CurrentTutorial != null )
                 && Game.Instance.IsHUDEnabled )
            {
                if ( Game.Instance.GameSettings != null && Game.Instance.GameSettings.ShowFPSInChatLog )
                {
                    if ( MessagesWindow.fpsDisplayLine == null )
                        MessagesWindow.fpsDisplayLine = new TextLine( "", "", FontType.ChatText,
                                                                      ColorMath.White, 700 );
                    // The FPS line is rebuilt on each call from the renderer's last counts:
                    // indirect renderer, text and extra draw calls are summed into one figure, and
                    // direct renderer and text counts into another.
                    MessagesWindow.fpsDisplayLine.SetDrawnText(
                        String.Format( Language.FPS,
                                       Game.AverageFramesPerSecond.ToString( "0.0" ),
                                       DelayedRenderer.LastIndirect_RendererCount + DelayedRenderer.LastIndirect_TextCount + DelayedRenderer.LastExtraDrawCallCount,
                                       DelayedRenderer.LastDirect_RendererCount + DelayedRenderer.LastDirect_TextCount,
                                       DelayedRenderer.LastDirect_MaterialSetCount,
                                       DelayedRenderer.LastIndirect_Batches,
                                       DelayedRenderer.LastIndirect_BatchItems,
                                       DelayedRenderer.LastDirect_Batches,
                                       DelayedRenderer.LastDirect_BatchItems ) );
                    MessagesWindow.messageTextLines.Add( MessagesWindow.fpsDisplayLine );
                }

                DateTime now = DateTime.Now;
                TextLine item;
                for ( int i = 0; i < ZenmevelGUIManager.Instance.LocalMessages.Count; i++ )
                {
                    item = ZenmevelGUIManager.Instance.LocalMessages[i];
                    // The first pass marks every message as seen and gives each unstamped one an
                    // expiry ten seconds ahead; messages already stamped keep their time, so the
                    // clock starts the first time a message passes through here.
                    if ( item.IsNew )
                        item.IsNew = false;
                    if ( !item.IsDisplayUntilSet )
                    {
                        item.DisplayUntil = DateTime.Now.AddSeconds( 10 );
                        item.IsDisplayUntilSet = true;
                    }
                }
                item = null;
                for ( int i = 0; i < ZenmevelGUIManager.Instance.LocalMessages.Count; i++ )
                {
                    item = ZenmevelGUIManager.Instance.LocalMessages[i];
                    // The second pass keeps only unexpired messages: one stamped at second 0 is
                    // listed until second 10 and skipped on every call after that.
                    if ( item.DisplayUntil < now )
                        continue;
                    // With debug output on, the remaining whole seconds and the stamp flag are
                    // appended, for example "  7,True".
                    if ( Game.Instance.DebugOutputOn )
                        item.AddedText = "  " + ( Math.Round( ( item.DisplayUntil - now ).TotalSeconds, 0 ) ) + "," + item.IsDisplayUntilSet.ToString();
                    else
                        item.AddedText = "";
                    MessagesWindow.messageTextLines.Add( item );
                }

                // Nothing more is needed when the FPS line is already listed; with FPS off and no
                // live messages, a single blank line is added so the list is not empty and the
                // window stays drawn.
                if ( Game.Instance.GameSettings != null && Game.Instance.GameSettings.ShowFPSInChatLog )
                {
                }
                else if ( MessagesWindow.messageTextLines.Count == 0 )
                {
                    if ( MessagesWindow.fpsDisplayLine == null )
                        MessagesWindow.fpsDisplayLine = new TextLine( "", "", FontType.ChatText,
                                                                      ColorMath.White, 700 );
                    MessagesWindow.fpsDisplayLine.SetDrawnText( " " );
                    MessagesWindow.messageTextLines.Add( MessagesWindow.fpsDisplayLine );
                }
            }

            if ( MessagesWindow.messageTextLines.Count == 0 )
            {
                ShouldBeDrawnNextGUIFrame = false;
            }
            else
            {
                ShouldBeDrawnNextGUIFrame = true;
            }
        }
    }

    protected override bool SubclassPreRender()
    {
        // The height comes from the items handed over on the previous render pass, since SetItems
        // runs only at the end; it is capped at 115, the height the set was created with.
        float newHeight = buttonSet.GetTotalHeightOfItems();
        if ( newHeight > 115 )
            newHeight = 115;
        buttonSet.SetHeight( newHeight );

        int maxWidth = 30;
        TextLine item;
        for ( int i = 0; i < MessagesWindow.messageTextLines.Count; i++ )
        {
            item = MessagesWindow.messageTextLines[i];
            item.SetLastActualWidth();
            // Widths of 10000 or more are ignored. Because the width starts at 30, the set is at
            // least 30 + 25 = 55 pixels wide.
            if ( item.LastActualWidth < 10000
                 && item.LastActualWidth > maxWidth )
                maxWidth = item.LastActualWidth;
        }

        buttonSet.SetWidth( maxWidth + 20 + 5 );
        SetFromControls();
        // Right-aligned 10 pixels from the screen edge, with the window's bottom 15 pixels above y
        // 190; with a window height of 115 the top lands at 190 − 115 − 15 = 60.
        SetPosition( Game.Instance.ActualWidth - Bounds.width - 10, 190 - this.Bounds.height - 15 );
        buttonSet.SetItems( MessagesWindow.messageTextLines );

        return true;
    }
}
