/*
 * Draws a fixed column of small square buttons over the galaxy map, shown only while the galaxy
 * view is up and the game is past its start. On first show it fills the game-wide
 * Game.Instance.GalaxySmallButtons list with ten planet-priority buttons followed by notes, flare
 * and find buttons. It then copies that list into its own button set, which is the only way items
 * reach the set. For each item the set asks GetContentForButton for its content, and that call
 * also updates the item's enabled state from the current input mode, zoom or minimap settings.
 * Clicks and mouseovers are passed back to the GameSmallButton objects themselves.
 */
using System;
using UnityEngine;
using Zenmevel.Universal;
using Zenmevel.HotM.ExternalVis;

/// <summary>
/// Displays the set of buttons on the left side of the screen, on top of the galaxy map
/// </summary>
public class GameSmallButtonWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// Single shared instance; the constructor is private, so all callers go through this field.
    /// </summary>
    public static GameSmallButtonWindow Instance = new GameSmallButtonWindow();
    /// <summary>
    /// Stays null until SubclassInit creates it; SubclassPreShow reads it without a check, so init
    /// must have run before any show.
    /// </summary>
    private ZenmevelButtonSet<GameSmallButton> buttonSet = null;

    /// <summary>
    /// Sits in the bottom window tier as a fixed palette that the player cannot drag.
    /// </summary>
    private GameSmallButtonWindow() : base( WindowOrderTier.Bottom )
    {
        IsPaletteStyleWindow = true;
        AllowsDragging = false;
    }

    /// <summary>
    /// Nothing is reset per game; the buttons live in Game.Instance.GalaxySmallButtons, and the
    /// empty-list guards in SubclassPreShow decide whether they are built again.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        //create the main set of 'buttonlike' displayables
        buttonSet = this.AddButtonSet<GameSmallButton>( 23, 600, 23, null,
            HandleButtonClick,
            GetContentForButton,
            true );
        // The scrollbar is suppressed outright, so the set must be tall enough to show every item;
        // SubclassPreShow sizes it at 23 pixels per button for that reason.
        buttonSet.AlwaysShowScrollbar = false;
        buttonSet.NeverShowScrollbar = true;
        // Each cell is 23 by 23, the same per-item height used when the set's total height is
        // computed in SubclassPreShow.
        buttonSet.SetHeightPerItem( 23 );
        buttonSet.SetWidthPerItem( 23 );
        // Shifts each item's image by -8 on both axes relative to its cell.
        buttonSet.ImageOffset.x = -8;
        buttonSet.ImageOffset.y = -8;
        // Hovering an item passes it to HandleButtonMouseover, which lets the button draw its own
        // hover output.
        buttonSet.SetItemMouseoverDelegate( HandleButtonMouseover );

        SetFromControls();
    }

    /// <summary>
    /// Hidden when there is no game, in the lobby, while exporting the unit chart, at game start,
    /// while a HUD-suppressing window is open, or outside the galaxy view; any one of these hides
    /// it for the next frame.
    /// </summary>
    public override void PerformPreGUILogic()
    {
        if ( Game.Instance == null
             || Game.Instance.InLobby
             || Game.Instance.IsExportingUnitRelativeChart
             || Game.Instance.RunStatus == RunStatus.GameStart
             || ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow()
             || !Game.Instance.ShowGalaxyView )
            ShouldBeDrawnNextGUIFrame = false;
        else
        {
            ShouldBeDrawnNextGUIFrame = true;
        }
    }

    /// <summary>
    /// Runs before each show: builds the shared button list only if it is empty, copies it into the
    /// set only if the set is empty, and repositions the window every time.
    /// </summary>
    protected override void SubclassPreShow()
    {
        //add the buttons, if they're not there yet
        if ( Game.Instance.GalaxySmallButtons.Count <= 0 ) //only if there are none
        {
            // Buttons stack downward from y 90 in steps of 26: Priority0 at 90, Priority9 at 90 +
            // 9 × 26 = 324, then NotesGalaxy at 350, FlareGalaxy at 376 and FindGalaxy at 402.
            int x = 8;
            int y = 90;

            Game.Instance.GalaxySmallButtons.Add( new GameSmallButton( x,
                y,
                GameSmallButtonType.Priority0,
                Game.Instance.renderer,
                GameSmallButtonSize.Normal ) );
            y += 26;
            
            Game.Instance.GalaxySmallButtons.Add( new GameSmallButton( x,
                y,
                GameSmallButtonType.Priority1,
                Game.Instance.renderer,
                GameSmallButtonSize.Normal ) );
            y += 26;

            Game.Instance.GalaxySmallButtons.Add( new GameSmallButton( x,
                y,
                GameSmallButtonType.Priority2,
                Game.Instance.renderer,
                GameSmallButtonSize.Normal ) );
            y += 26;

            Game.Instance.GalaxySmallButtons.Add( new GameSmallButton( x,
                y,
                GameSmallButtonType.Priority3,
                Game.Instance.renderer,
                GameSmallButtonSize.Normal ) );
            y += 26;

            Game.Instance.GalaxySmallButtons.Add( new GameSmallButton( x,
                y,
                GameSmallButtonType.Priority4,
                Game.Instance.renderer,
                GameSmallButtonSize.Normal ) );
            y += 26;

            Game.Instance.GalaxySmallButtons.Add( new GameSmallButton( x,
                y,
                GameSmallButtonType.Priority5,
                Game.Instance.renderer,
                GameSmallButtonSize.Normal ) );
            y += 26;

            Game.Instance.GalaxySmallButtons.Add( new GameSmallButton( x,
                y,
                GameSmallButtonType.Priority6,
                Game.Instance.renderer,
                GameSmallButtonSize.Normal ) );
            y += 26;

            Game.Instance.GalaxySmallButtons.Add( new GameSmallButton( x,
                y,
                GameSmallButtonType.Priority7,
                Game.Instance.renderer,
                GameSmallButtonSize.Normal ) );
            y += 26;

            Game.Instance.GalaxySmallButtons.Add( new GameSmallButton( x,
                y,
                GameSmallButtonType.Priority8,
                Game.Instance.renderer,
                GameSmallButtonSize.Normal ) );
            y += 26;

            Game.Instance.GalaxySmallButtons.Add( new GameSmallButton( x,
                y,
                GameSmallButtonType.Priority9,
                Game.Instance.renderer,
                GameSmallButtonSize.Normal ) );
            y += 26;

            Game.Instance.GalaxySmallButtons.Add( new GameSmallButton( x,
                y,
                GameSmallButtonType.NotesGalaxy,
                Game.Instance.renderer,
                GameSmallButtonSize.Normal ) );
            y += 26;        

            Game.Instance.GalaxySmallButtons.Add( new GameSmallButton( x,
                y,
                GameSmallButtonType.FlareGalaxy,
                Game.Instance.renderer,
                GameSmallButtonSize.Normal ) );
            y += 26;

            Game.Instance.GalaxySmallButtons.Add( new GameSmallButton( x,
                y,
                GameSmallButtonType.FindGalaxy,
                Game.Instance.renderer,
                GameSmallButtonSize.Normal ) );
        }

        //transfer the buttons into the button set; this is somewhat redundant since it basically creates an
        //additional layer of button objects, whcih we then render separately, but this is needed because we
        //cannot dynamically create anything inside the rendering method of the scrollable list.
        if ( buttonSet.GetItems().Count == 0 )
        {
            // Items enter the set in list order, so the top-to-bottom order in the set is the
            // order in which the list was filled above.
            for ( int i = 0; i < Game.Instance.GalaxySmallButtons.Count; i++ )
            {
                GameSmallButton csb = Game.Instance.GalaxySmallButtons[i];
                buttonSet.AddItem( csb );
            }
            // The height is 23 per item; with the thirteen buttons built above that is 23 × 13 =
            // 299 pixels, which fits all of them since scrolling is disabled.
            buttonSet.SetHeight( 23 * Game.Instance.GalaxySmallButtons.Count );
            SetFromControls();
        }

        // Placed 10 pixels from the left and 15 pixels below the bottom edge of the resource
        // window, so if that edge is at y 60 this window starts at y 75; because this runs on
        // every show, it follows that window's current size.
        SetPosition( 10, ResourceWindow.Instance.Bounds.yMax + 15 );
    }

    /// <summary>
    /// Ignores a null item; otherwise reads which mouse button made the click and forwards the
    /// click to the button itself.
    /// </summary>
    private void HandleButtonClick( GameSmallButton ClickedItem, bool IsDoubleClick )
    {
        if ( ClickedItem == null )
            return;

        ClickType clickType = ZenmevelMouseInput.NonGUIInstance.ForGUI_GetClickType();
        // The first argument is true only for a left click, so a right or any other click reaches
        // DoTypeClicked as false; the double-click flag is not used here.
        ClickedItem.DoTypeClicked( clickType == ClickType.Left, true );
    }

    private void HandleButtonMouseover( GameSmallButton Item )
    {
        // Lets the hovered button draw its own mouseover output with the game renderer; a null
        // item does nothing.
        if ( Item != null )
            Item.RenderTypeMouseOver( Game.Instance.renderer );
    }

    /// <summary>
    /// The button set calls this to get each item's content. Besides building that content, it sets
    /// IsEnabled on the item and lazily loads images, so a button's enabled state is refreshed only
    /// through this call.
    /// </summary>
    private ZenmevelGUIContent GetContentForButton( GameSmallButton ItemToDisplay )
    {
        // A null item still gets a fresh content slot, which is left empty.
        if ( ItemToDisplay == null )
            return ZenmevelGUIContent.GetNextFree();

        //this content object is freed at the end of each frame for reuse
        ZenmevelGUIContent content = ZenmevelGUIContent.GetNextFree();

        //fill these out if they're null
        if ( GameSmallButton.panelTop == null )
        {
            GameSmallButton.panelTop = Game.Instance.GetGameImage( "ButtonSmallPanelTop", TextureWrapMode.Repeat );
            if ( GameSmallButton.panelTop.Texture == null )
                GameSmallButton.panelTop.QueueForLoading();
        }

        if ( GameSmallButton.panelCenter == null )
        {
            GameSmallButton.panelCenter = Game.Instance.GetGameImage( "ButtonSmallPanelCenter", TextureWrapMode.Repeat );
            if ( GameSmallButton.panelCenter.Texture == null )
                GameSmallButton.panelCenter.QueueForLoading();
        }

        if ( GameSmallButton.panelBottom == null )
        {
            GameSmallButton.panelBottom = Game.Instance.GetGameImage( "ButtonSmallPanelBottom", TextureWrapMode.Repeat );
            if ( GameSmallButton.panelBottom.Texture == null )
                GameSmallButton.panelBottom.QueueForLoading();
        }

        // An invisible button gets empty content and keeps its previous IsEnabled value.
        if ( !ItemToDisplay.IsVisible )
            return content;
        else
        {
            //is the button greyed out?
            switch ( ItemToDisplay.Type )
            {
                // Zoom buttons are greyed when Game.Instance.Zoom already equals the value
                // compared in their case: 1 for Zoom0, the fixed FInt values for Zoom1 and Zoom2,
                // and MaxZoom for Zoom3.
                case GameSmallButtonType.Zoom0:
                    ItemToDisplay.IsEnabled = ( Game.Instance.Zoom != 1 );
                    break;
                case GameSmallButtonType.Zoom1:
                    ItemToDisplay.IsEnabled = ( Game.Instance.Zoom != FInt.FromParts( 0, 290 ) );
                    break;
                case GameSmallButtonType.Zoom2:
                    ItemToDisplay.IsEnabled = ( Game.Instance.Zoom != FInt.FromParts( 0, 100 ) );
                    break;
                case GameSmallButtonType.Zoom3:
                    ItemToDisplay.IsEnabled = ( Game.Instance.Zoom != Game.Instance.MaxZoom );
                    break;
                // A priority button is greyed only while planet-priority input mode is active at
                // its own level. For example, with that mode on and PlanetPriorityLevel 3,
                // Priority3 is greyed while Priority0 to 2 and 4 to 9 stay enabled; in any other
                // input mode all ten are enabled.
                case GameSmallButtonType.Priority0:
                    ItemToDisplay.IsEnabled = ( Game.Instance.InputMode != InputMode.PlanetPriority
                                                || Game.Instance.PlanetPriorityLevel != 0 );
                    break;
                case GameSmallButtonType.Priority1:
                    ItemToDisplay.IsEnabled = ( Game.Instance.InputMode != InputMode.PlanetPriority
                                                || Game.Instance.PlanetPriorityLevel != 1 );
                    break;
                case GameSmallButtonType.Priority2:
                    ItemToDisplay.IsEnabled = ( Game.Instance.InputMode != InputMode.PlanetPriority
                                                || Game.Instance.PlanetPriorityLevel != 2 );
                    break;
                case GameSmallButtonType.Priority3:
                    ItemToDisplay.IsEnabled = ( Game.Instance.InputMode != InputMode.PlanetPriority
                                                || Game.Instance.PlanetPriorityLevel != 3 );
                    break;
                case GameSmallButtonType.Priority4:
                    ItemToDisplay.IsEnabled = ( Game.Instance.InputMode != InputMode.PlanetPriority
                                                || Game.Instance.PlanetPriorityLevel != 4 );
                    break;
                case GameSmallButtonType.Priority5:
                    ItemToDisplay.IsEnabled = ( Game.Instance.InputMode != InputMode.PlanetPriority
                                                || Game.Instance.PlanetPriorityLevel != 5 );
                    break;
                case GameSmallButtonType.Priority6:
                    ItemToDisplay.IsEnabled = ( Game.Instance.InputMode != InputMode.PlanetPriority
                                                || Game.Instance.PlanetPriorityLevel != 6 );
                    break;
                case GameSmallButtonType.Priority7:
                    ItemToDisplay.IsEnabled = ( Game.Instance.InputMode != InputMode.PlanetPriority
                                                || Game.Instance.PlanetPriorityLevel != 7 );
                    break;
                case GameSmallButtonType.Priority8:
                    ItemToDisplay.IsEnabled = ( Game.Instance.InputMode != InputMode.PlanetPriority
                                                || Game.Instance.PlanetPriorityLevel != 8 );
                    break;
                case GameSmallButtonType.Priority9:
                    ItemToDisplay.IsEnabled = ( Game.Instance.InputMode != InputMode.PlanetPriority
                                                || Game.Instance.PlanetPriorityLevel != 9 );
                    break;
                // Both flare variants follow one rule: they are greyed while flare input mode is
                // already active.
                case GameSmallButtonType.Flare:
                    ItemToDisplay.IsEnabled = ( Game.Instance.InputMode != InputMode.Flare );
                    break;
                case GameSmallButtonType.FlareGalaxy:
                    ItemToDisplay.IsEnabled = ( Game.Instance.InputMode != InputMode.Flare );
                    break;
                case GameSmallButtonType.NotesGalaxy:
                    ItemToDisplay.IsEnabled = ( Game.Instance.InputMode != InputMode.PlanetNotes );
                    break;
                case GameSmallButtonType.Map:
                    ItemToDisplay.IsEnabled = true;
                    break;
                // Plus is enabled below size 3 and minus above size 1, so at size 3 only minus is
                // enabled, at size 1 only plus, and at size 2 both.
                case GameSmallButtonType.MinimapPlus:
                    ItemToDisplay.IsEnabled = ( Game.Instance.GameSettings.MinimapSize < 3 );
                    break;
                case GameSmallButtonType.MinimapMinus:
                    ItemToDisplay.IsEnabled = ( Game.Instance.GameSettings.MinimapSize > 1 );
                    break;
                // Greyed while find-ships input mode is active.
                case GameSmallButtonType.FindGalaxy:
                    ItemToDisplay.IsEnabled = ( Game.Instance.InputMode != InputMode.FindShips );
                    break;          
                case GameSmallButtonType.DisplayMinimap:
                    ItemToDisplay.IsEnabled = true;
                    break;
            }
            
            // Types that match no case above keep whatever IsEnabled value they already had.
            GameImage img;
            // A flashing button shows its alternate image only while Circle.UseAltColorForBuilding
            // is set; otherwise the normal image is used whether it flashes or not.
            if ( ItemToDisplay.IsFlashing && Circle.UseAltColorForBuilding )
                img = ItemToDisplay.ImageAlt;
            else
                img = ItemToDisplay.Image;

            if (img != null)
            {
                // An image whose texture is not loaded yet is queued and leaves MiddleImage unset
                // on this call; a later call shows it once loading has finished.
                if (img.Texture == null)
                    img.QueueForLoading(); //lazy loading
                else
                    content.MiddleImage = img.Texture;
            }

            // Greying is only a diffuse tint on the middle image; this method neither removes nor
            // skips the button.
            if ( !ItemToDisplay.IsEnabled )
                content.MiddleImageDiffuseColor = GameSmallButton.GrayedOutButton;

            //the big text in the middle of the button image
            if ( ItemToDisplay.CenterText != "" )
            {
                content.Text = ItemToDisplay.CenterText;
                content.TextMainColor = ColorMath.White;
                content.TextFont = FontType.SmallBold;
            }

            // Only the minimap display button gets extra content: a small dark caption naming the
            // current effective minimap mode.
            switch ( ItemToDisplay.Type )
            {
                case GameSmallButtonType.DisplayMinimap:
                    String quickMinimapDisplayDescription = "";
                    switch ( Game.Instance.MiniMapDisplayEffective )
                    {
                        case MiniMapDisplayMode.ResourcesAndWormholes:
                            quickMinimapDisplayDescription = Language.BMinimapResWorm;
                            break;
                        case MiniMapDisplayMode.MilitaryShips:
                            quickMinimapDisplayDescription = Language.BMinimapMilitary;
                            break;
                        case MiniMapDisplayMode.EnemyShips:
                            quickMinimapDisplayDescription = Language.BMinimapEnemy;
                            break;
                        case MiniMapDisplayMode.Normal:
                            quickMinimapDisplayDescription = Language.BMinimapNormal;
                            break;
                    }
                    // A mode with no case above leaves the description empty, so no secondary text
                    // is set.
                    if ( quickMinimapDisplayDescription != "" )
                    {
                        content.SecondaryText = quickMinimapDisplayDescription;
                        content.SecondaryTextMainColor = ColorMath.DarkSlateGray;
                        content.SecondaryTextFont = FontType.TinyBold;
                    }
                    break;
            }

            return content;
        }
    }
}
