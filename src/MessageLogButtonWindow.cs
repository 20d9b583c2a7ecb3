using UnityEngine;
using Zenmevel.Universal;
using Zenmevel.HotM.ExternalVis;

/// <summary>
/// Basically, just handles putting a small MessageLog button beneath the main message window, on the right side of the screen.
/// </summary>
public class MessageLogButtonWindow : AbstractZenmevelWindow
{
    public static MessageLogButtonWindow Instance = new MessageLogButtonWindow();

    /// <summary>
    /// Palette style, bottom tier and no dragging, because SubclassPreRender repositions the window
    /// every frame.
    /// </summary>
    private MessageLogButtonWindow() : base( WindowOrderTier.Bottom )
    {
        IsPaletteStyleWindow = true;
        AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        AddButton( 100, 26, Language.Current.GetValue( "OpenMessageLog" ), delegate
        {
            InGameStatsWindow.Instance.Show( InGameStatsWindow.StatsWindowTab.Chat );
        } );
        SetFromControls();
    }

    /// <summary>
    /// Unlike the small button column, this one is not tied to the galaxy view; there the position
    /// logic moves it out of sight instead.
    /// </summary>
    public override void PerformPreGUILogic()
    {
        if ( Game.Instance == null
             || Game.Instance.InLobby
             || Game.Instance.IsExportingUnitRelativeChart
             || Game.Instance.RunStatus == RunStatus.GameStart
             || ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow() )
            ShouldBeDrawnNextGUIFrame = false;
        else
        {
            ShouldBeDrawnNextGUIFrame = true;
        }
    }

    protected override bool SubclassPreRender()
    {
        //position will always match the message log window
        float x = Game.Instance.ActualWidth - Bounds.width - 10;
        float y = 10;
        // When the screen is too narrow and the button would overlap the resource window, it drops
        // below that window. A y of -400 places it off-screen.
        if ( x < ResourceWindow.Instance.Bounds.xMax )
        {
            if ( Game.Instance.ShowGalaxyView )
                y = -400; //keep it out of view since it probably isn't useful, unless we start tracking user messages
            else
            {
                y = ResourceWindow.Instance.Bounds.yMax + 15;
                // Hidden if, dropped below the resource window, its bottom edge would reach into
                // the visible messages window.
                if ( MessagesWindow.Instance.ShouldBeDrawnNextGUIFrame
                     && y + Bounds.height > MessagesWindow.Instance.Bounds.yMin )
                    y = -400;// so it doesn't overlap the message window itself
            }
        }
        SetPosition( x, y );
        return true;
    }
}
