/*
 * A small square interface button whose look and click action are both chosen by its
 * GameSmallButtonType. The constructor picks pixel size and draw offset from GameSmallButtonSize
 * and then calls InitializeType. InitializeType sets the image, popup text, panel position, center
 * label and click sound, and for many types stores this instance in a static field on Game. The
 * first constructor call also loads three panel images that every instance then shares.
 * DoTypeClicked runs the type's action, such as changing zoom, entering a planet input mode,
 * filling the popup listbox, opening the galaxy view or resizing the minimap. Any change to Type
 * must be followed by another InitializeType call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameSmallButton : IGameButton {
    public static Color GrayedOutButton = ColorMath.A80Gray;

    /// <summary>
    /// Side length in pixels for Normal-size buttons; Half-size buttons use 14 instead.
    /// </summary>
    public const int BUTTON_SIDE_LENGTH = 23;

    /// <summary>
    /// Set only by the constructor: (4, 4) for Normal and (8, 8) for Half. Any other size keeps the
    /// default point.
    /// </summary>
    public ZenmevelPoint DrawTopOffset;
    /// <summary>
    /// Written by each case in InitializeType. Unlike Image, PanelDisplay and CenterText, it is not
    /// cleared first, so a type with no case keeps its earlier text.
    /// </summary>
    public string PopupText;

    /// <summary>
    /// Pixel size of PopupText in the MediumInfo font, measured again at the end of every
    /// InitializeType call.
    /// </summary>
    public ZenmevelSize PopupTextSize;
    /// <summary>
    /// Offset that centers CenterText inside a 32-pixel square. It is only recalculated when
    /// CenterText is non-empty.
    /// </summary>
    public ZenmevelPoint CenterTextPoint;
    public int WidthHeight;
    /// <summary>
    /// A button counts as visible only when InitializeType gave it an image. An invisible button
    /// ignores every DoTypeClicked call.
    /// </summary>
    public bool IsVisible => this.Image != null;
    public ButtonPanel PanelDisplay = ButtonPanel.None;
    /// <summary>
    /// Played at the end of DoTypeClicked when it is non-empty. Every case in InitializeType sets
    /// it to "TabChange".
    /// </summary>
    string ClickSound = "";
    public GameImage Image = null;
    public GameImage ImageAlt = null;
    public bool hasMouseOver = false;
    public bool IsFlashing = false;
    public string CenterText = "";
    public GameSmallButtonType Type = GameSmallButtonType.None;
    GameSmallButtonSize Size = GameSmallButtonSize.Normal;
    public bool IsEnabled = true;
    /// <summary>
    /// The three panel images are static, so the first constructor loads them and every later
    /// button reuses them.
    /// </summary>
    public static GameImage panelTop = null;
    public static GameImage panelCenter = null;
    public static GameImage panelBottom = null;
    /// <summary>
    /// Size is applied before InitializeType runs. R is only passed on so InitializeType can
    /// measure the popup text, so it must be usable when the constructor is called.
    /// </summary>
    public GameSmallButton( int X, int Y, GameSmallButtonType Type, UnityRenderer R, GameSmallButtonSize Size ) {
        this.Size = Size;
        // A Size value with no case here leaves WidthHeight at 0.
        switch ( this.Size ) {
            case GameSmallButtonSize.Normal:
                this.WidthHeight = BUTTON_SIDE_LENGTH;
                this.DrawTopOffset = ZenmevelPoint.Create( 4, 4 );
                break;
            case GameSmallButtonSize.Half:
                this.WidthHeight = 14;
                this.DrawTopOffset = ZenmevelPoint.Create( 8, 8 );
                break;
        }
        
        this.Type = Type;
        this.InitializeType( R );
        // Each null check loads its image once per process, and all later instances skip the load.
        if ( panelTop == null ) {
            panelTop = Game.Instance.GetGameImage( "ButtonSmallPanelTop", TextureWrapMode.Clamp );
        }
        if ( panelCenter == null ) {
            panelCenter = Game.Instance.GetGameImage( "ButtonSmallPanelCenter", TextureWrapMode.Clamp );
        }
        if ( panelBottom == null ) {
            panelBottom = Game.Instance.GetGameImage( "ButtonSmallPanelBottom", TextureWrapMode.Clamp );
        }
    }
    public void InitializeType( UnityRenderer R ) {
        // These three values are reset so a type whose case leaves them unset gets no image, no
        // panel and no center label.
        this.Image = null;
        this.PanelDisplay = ButtonPanel.None;
        this.CenterText = "";
        switch ( this.Type ) {
            // The four zoom types share the MapButton image and an empty popup. Each one stores
            // itself in its own Game.zoomN field so other code can reach it.
            case GameSmallButtonType.Zoom0:
                this.Image = Game.Instance.GetGameImage( "MapButton", TextureWrapMode.Clamp );
                this.PopupText = "";
                Game.zoom0 = this;
                this.ClickSound = "TabChange";
                break;
            case GameSmallButtonType.Zoom1:
                this.Image = Game.Instance.GetGameImage( "MapButton", TextureWrapMode.Clamp );
                this.PopupText = "";
                Game.zoom1 = this;
                this.ClickSound = "TabChange";
                break;
            case GameSmallButtonType.Zoom2:
                this.Image = Game.Instance.GetGameImage( "MapButton", TextureWrapMode.Clamp );
                this.PopupText = "";
                Game.zoom2 = this;
                this.ClickSound = "TabChange";
                break;
            case GameSmallButtonType.Zoom3:
                this.Image = Game.Instance.GetGameImage( "MapButton", TextureWrapMode.Clamp );
                this.PopupText = "";
                Game.zoom3 = this;
                this.ClickSound = "TabChange";
                break;
            // Priority0 is the only type that uses the Top panel piece; Priority1 to Priority9 use
            // Center. Each priority button shows a short label from Language.BPriorityN and stores
            // itself in Game.priorityN.
            case GameSmallButtonType.Priority0:
                this.PanelDisplay = ButtonPanel.Top;
                this.CenterText = Language.BPriority0;
                this.Image = Game.Instance.GetGameImage( "ButtonGalaxyBlank", TextureWrapMode.Clamp );
                this.PopupText = Language.DPriority0;
                Game.priority0 = this;
                this.ClickSound = "TabChange";
                break;
            case GameSmallButtonType.Priority1:
                this.PanelDisplay = ButtonPanel.Center;
                this.CenterText = Language.BPriority1;
                this.Image = Game.Instance.GetGameImage( "ButtonGalaxyBlank", TextureWrapMode.Clamp );
                this.PopupText = Language.DPriority1;
                Game.priority1 = this;
                this.ClickSound = "TabChange";
                break;
            case GameSmallButtonType.Priority2:
                this.PanelDisplay = ButtonPanel.Center;
                this.CenterText = Language.BPriority2;
                this.Image = Game.Instance.GetGameImage( "ButtonGalaxyBlank", TextureWrapMode.Clamp );
                this.PopupText = Language.DPriority2;
                Game.priority2 = this;
                this.ClickSound = "TabChange";
                break;
            case GameSmallButtonType.Priority3:
                this.PanelDisplay = ButtonPanel.Center;
                this.CenterText = Language.BPriority3;
                this.Image = Game.Instance.GetGameImage( "ButtonGalaxyBlank", TextureWrapMode.Clamp );
                this.PopupText = Language.DPriority3;
                Game.priority3 = this;
                this.ClickSound = "TabChange";
                break;
            case GameSmallButtonType.Priority4:
                this.PanelDisplay = ButtonPanel.Center;
                this.CenterText = Language.BPriority4;
                this.Image = Game.Instance.GetGameImage( "ButtonGalaxyBlank", TextureWrapMode.Clamp );
                this.PopupText = Language.DPriority4;
                Game.priority4 = this;
                this.ClickSound = "TabChange";
                break;
            case GameSmallButtonType.Priority5:
                this.PanelDisplay = ButtonPanel.Center;
                this.CenterText = Language.BPriority5;
                this.Image = Game.Instance.GetGameImage( "ButtonGalaxyBlank", TextureWrapMode.Clamp );
                this.PopupText = Language.DPriority5;
                Game.priority5 = this;
                this.ClickSound = "TabChange";
                break;
            case GameSmallButtonType.Priority6:
                this.PanelDisplay = ButtonPanel.Center;
                this.CenterText = Language.BPriority6;
                this.Image = Game.Instance.GetGameImage( "ButtonGalaxyBlank", TextureWrapMode.Clamp );
                this.PopupText = Language.DPriority6;
                Game.priority6 = this;
                this.ClickSound = "TabChange";
                break;
            case GameSmallButtonType.Priority7:
                this.PanelDisplay = ButtonPanel.Center;
                this.CenterText = Language.BPriority7;
                this.Image = Game.Instance.GetGameImage( "ButtonGalaxyBlank", TextureWrapMode.Clamp );
                this.PopupText = Language.DPriority7;
                Game.priority7 = this;
                this.ClickSound = "TabChange";
                break;
            case GameSmallButtonType.Priority8:
                this.PanelDisplay = ButtonPanel.Center;
                this.CenterText = Language.BPriority8;
                this.Image = Game.Instance.GetGameImage( "ButtonGalaxyBlank", TextureWrapMode.Clamp );
                this.PopupText = Language.DPriority8;
                Game.priority8 = this;
                this.ClickSound = "TabChange";
                break;
            case GameSmallButtonType.Priority9:
                this.PanelDisplay = ButtonPanel.Center;
                this.CenterText = Language.BPriority9;
                this.Image = Game.Instance.GetGameImage( "ButtonGalaxyBlank", TextureWrapMode.Clamp );
                this.PopupText = Language.DPriority9;
                Game.priority9 = this;
                this.ClickSound = "TabChange";
                break;
            // FlareGalaxy is drawn on the Center panel piece, while Flare below uses no panel.
            // Both register on Game under separate fields.
            case GameSmallButtonType.FlareGalaxy:
                this.PanelDisplay = ButtonPanel.Center;
                this.Image = Game.Instance.GetGameImage( "ButtonFlareGalaxy", TextureWrapMode.Clamp );
                this.PopupText = Language.DFlareGalMap;
                Game.flareGalaxy = this;
                this.ClickSound = "TabChange";
                break;
            case GameSmallButtonType.Flare:
                this.Image = Game.Instance.GetGameImage( "ButtonFlare", TextureWrapMode.Clamp );
                this.PopupText = Language.DFlarePlanet;
                Game.flare = this;
                this.ClickSound = "TabChange";
                break;
            case GameSmallButtonType.DisplayMinimap:
                this.Image = Game.Instance.GetGameImage( "ButtonDisplayMinimap", TextureWrapMode.Clamp );
                // The popup text includes the name of the current effective minimap mode, looked
                // up by the enum name. It is fixed when InitializeType runs, so it only reflects a
                // later change if InitializeType is called again.
                MiniMapDisplayMode minimapDisplayMode = Game.Instance.MiniMapDisplayEffective;
                this.PopupText = Language.DMinimapModes
                    + Language.CurrentMinimapDisplay.GetValue(minimapDisplayMode.ToString());
                this.ClickSound = "TabChange";
                break;
			// FindGalaxy, Map, MinimapPlus, MinimapMinus and DisplayMinimap are not stored in any
			// Game field.
			case GameSmallButtonType.FindGalaxy:
                this.PanelDisplay = ButtonPanel.Center;
                this.Image = Game.Instance.GetGameImage( "ButtonFindGalaxy", TextureWrapMode.Clamp );
                this.PopupText = Language.DFind;
                this.ClickSound = "TabChange";
                break;
            case GameSmallButtonType.NotesGalaxy:
                this.PanelDisplay = ButtonPanel.Center;
                this.Image = Game.Instance.GetGameImage( "ButtonNotesGalaxy", TextureWrapMode.Clamp );
                this.PopupText = Language.DNotes;
                this.ClickSound = "TabChange";
                Game.notes = this;
                break;
            case GameSmallButtonType.Map:
                this.Image = Game.Instance.GetGameImage( "MapButton", TextureWrapMode.Clamp );
                this.PopupText = Language.DGalMap;
                this.ClickSound = "TabChange";
                break;
            case GameSmallButtonType.MinimapPlus:
                this.Image = Game.Instance.GetGameImage( "MiniMapPlus", TextureWrapMode.Clamp );
                this.PopupText = Language.DMinimapPlus;
                this.ClickSound = "TabChange";
                break;
            case GameSmallButtonType.MinimapMinus:
                this.Image = Game.Instance.GetGameImage( "MiniMapMinus", TextureWrapMode.Clamp );
                this.PopupText = Language.DMinimapMinus;
                this.ClickSound = "TabChange";
                break;
        }

        // The label is measured with the SmallBold font. When Game has no renderer yet, a fixed 10
        // by 14 size is used instead.
        if ( this.CenterText != "" ) {
            ZenmevelSize centerTextSize;
            if (Game.Instance.renderer == null) {
                centerTextSize = ZenmevelSize.Create(10, 14);
            } else {
                centerTextSize = Game.Instance.renderer.MeasureGUIText( this.CenterText, FontType.SmallBold );
            }
            // Worked example: a 10 by 14 label gives ((32 - 10) / 2, (32 - 14) / 2) = (11, 9).
            // Integer division drops any odd pixel, so an 11-wide label also gets x = 10.
            this.CenterTextPoint = ZenmevelPoint.Create( ( 32 - centerTextSize.Width ) / 2, ( 32 - centerTextSize.Height ) / 2 );
        }

        // This measurement uses the R argument, not Game.Instance.renderer, so unlike the label
        // measurement above it has no null fallback.
        this.PopupTextSize = R.MeasureGUIText( this.PopupText, FontType.MediumInfo );
    }
    
    /// <summary>
    /// The checks run in a fixed order. Invisible or disabled buttons do nothing, then nothing
    /// happens without a local current planet, then player clicks reset the input mode, and only
    /// after that do right clicks leave.
    /// </summary>
    public void DoTypeClicked( bool IsLeftClick, bool IsPlayerClick = true ) {
        if ( !this.IsVisible || !this.IsEnabled ) {
            return;
        }
        if ( Game.Instance.LocalCurrentPlanetNonSim == null ) {
            return;
        }

        // Clicks that come from the player reset InputMode to Normal before any action. Calls with
        // IsPlayerClick false keep the current mode. A player's right click therefore still
        // cancels a pending mode.
        if ( IsPlayerClick ) {
            Game.Instance.InputMode = InputMode.Normal;
        }

        // No action or click sound follows a right click.
        if ( !IsLeftClick ) {
            return;
        }

        switch ( this.Type ) {
            // All four zoom cases pass the same last three arguments. The third is true for player
            // clicks, and true for other callers only when ZoomInHotkeysCenterOnCursor is off.
            case GameSmallButtonType.Zoom0:
                Game.Instance.SetZoomWithSpeed( Mat.One, false, !Game.Instance.GameSettings.ZoomInHotkeysCenterOnCursor || IsPlayerClick, Game.Instance.GameSettings.WheelZoomSpeed );
                break;
            case GameSmallButtonType.Zoom1:
                Game.Instance.SetZoomWithSpeed( FInt.FromParts( 0, 290 ), false, !Game.Instance.GameSettings.ZoomInHotkeysCenterOnCursor || IsPlayerClick, Game.Instance.GameSettings.WheelZoomSpeed );
                break;
            case GameSmallButtonType.Zoom2:
                Game.Instance.SetZoomWithSpeed( FInt.FromParts( 0, 25 ), false, !Game.Instance.GameSettings.ZoomInHotkeysCenterOnCursor || IsPlayerClick, Game.Instance.GameSettings.WheelZoomSpeed );
                break;
            case GameSmallButtonType.Zoom3:
                // Zoom3 uses Game.Instance.MaxZoom rather than a fixed value.
                Game.Instance.SetZoomWithSpeed( Game.Instance.MaxZoom, false, !Game.Instance.GameSettings.ZoomInHotkeysCenterOnCursor || IsPlayerClick, Game.Instance.GameSettings.WheelZoomSpeed );
                break;
            // Each priority button sets PlanetPriority mode with its own level, 0 to 9. This runs
            // after the Normal reset above, so the new mode is the one that stays.
            case GameSmallButtonType.Priority0:
                Game.Instance.InputMode = InputMode.PlanetPriority;
                Game.Instance.PlanetPriorityLevel = 0;
                break;
            case GameSmallButtonType.Priority1:
                Game.Instance.InputMode = InputMode.PlanetPriority;
                Game.Instance.PlanetPriorityLevel = 1;
                break;
            case GameSmallButtonType.Priority2:
                Game.Instance.InputMode = InputMode.PlanetPriority;
                Game.Instance.PlanetPriorityLevel = 2;
                break;
            case GameSmallButtonType.Priority3:
                Game.Instance.InputMode = InputMode.PlanetPriority;
                Game.Instance.PlanetPriorityLevel = 3;
                break;
            case GameSmallButtonType.Priority4:
                Game.Instance.InputMode = InputMode.PlanetPriority;
                Game.Instance.PlanetPriorityLevel = 4;
                break;
            case GameSmallButtonType.Priority5:
                Game.Instance.InputMode = InputMode.PlanetPriority;
                Game.Instance.PlanetPriorityLevel = 5;
                break;
            case GameSmallButtonType.Priority6:
                Game.Instance.InputMode = InputMode.PlanetPriority;
                Game.Instance.PlanetPriorityLevel = 6;
                break;
            case GameSmallButtonType.Priority7:
                Game.Instance.InputMode = InputMode.PlanetPriority;
                Game.Instance.PlanetPriorityLevel = 7;
                break;
            case GameSmallButtonType.Priority8:
                Game.Instance.InputMode = InputMode.PlanetPriority;
                Game.Instance.PlanetPriorityLevel = 8;
                break;
            case GameSmallButtonType.Priority9:
                Game.Instance.InputMode = InputMode.PlanetPriority;
                Game.Instance.PlanetPriorityLevel = 9;
                break;
            // Both flare types enter the same Flare input mode.
            case GameSmallButtonType.Flare:
            case GameSmallButtonType.FlareGalaxy:
                Game.Instance.InputMode = InputMode.Flare;
                break;
            case GameSmallButtonType.DisplayMinimap:
                // The listbox has to be filled in order: StartAddingItems, AddItem calls,
                // RecalculateBounds, then EndAddingItems. The position passed to EndAddingItems
                // reads PopupListbox.Bounds, so those bounds must be recalculated first.
                Game.Instance.PopupListbox.StartAddingItems( Language.MMinimapModes, false, this );
                // Adds one entry for every mode from Normal up to, but not including, TOTAL, each
                // labelled with its localized name.
                for ( MiniMapDisplayMode mode = MiniMapDisplayMode.Normal; mode < MiniMapDisplayMode.TOTAL; mode++ ) {
                    Game.Instance.PopupListbox.AddItem( new GameListboxItem( ListboxItemType.ChangeMinimapDisplay, mode, this,
                        Language.CurrentMinimapDisplay.GetValue(mode.ToString()) ) );
                }
                Game.Instance.PopupListbox.RecalculateBounds();
                // The list is placed to the left of the button window with a 10-pixel gap, shifted
                // down by its own height. For example, window x = 800 and list width 150 give x =
                // 800 - 10 - 150 = 640.
                Game.Instance.PopupListbox.EndAddingItems( ZenmevelPoint.Create( Mathf.RoundToInt( GameSmallButtonWindow.Instance.Bounds.x ) -10 - Game.Instance.PopupListbox.Bounds.Width,
                    Mathf.RoundToInt( GameSmallButtonWindow.Instance.Bounds.y ) + Game.Instance.PopupListbox.Bounds.Height), false );
                break;
			case GameSmallButtonType.FindGalaxy:
                Game.Instance.PopupListbox.StartAddingItems( Language.MFind, false, this );
                // ShipTypeCounts is indexed by the ship type's integer value. The same index is
                // used in MobileMilitaryShipTypes and ShipTypeData.Dictionary.
                Player player = Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor );

                List<ShipTypeText> shipTypes = new List<ShipTypeText>();

                bool showVarious = false;

                // Only ship types the player has at least one of are listed. The flag becomes true
                // as soon as any listed type is marked as mobile military.
                for ( int i = 0; i < player.ShipTypeCounts.Length; i++ ) {
                    if ( player.ShipTypeCounts[i] <= 0 ) {
                        continue;
                    }
                    if ( !showVarious && DatabaseContent.MobileMilitaryShipTypes[i] ) {
                        showVarious = true;
                    }
                    shipTypes.Add( new ShipTypeText( (ShipType)i, ShipTypeData.Dictionary[i].Name ) );
                }

                // Entries are sorted by display name with string.CompareTo, which compares by the
                // current culture.
                shipTypes.Sort( ( s1, s2 ) => s1.Text.CompareTo( s2.Text ) );

                // The combined mobile-military entry goes above the sorted per-type entries, and
                // only when at least one such type is owned.
                if ( showVarious ) {
                    Game.Instance.PopupListbox.AddItem( new GameListboxItem( ListboxItemType.GalaxyFindMobileMilitary, null, this, Language.MFindMilitary ) );
                }
                foreach ( ShipTypeText shipType in shipTypes ) {
                    Game.Instance.PopupListbox.AddItem( new GameListboxItem( ListboxItemType.GalaxyFindShipType, shipType.Type, this, shipType.Text ) );
                }

                Game.Instance.PopupListbox.RecalculateBounds();
                // This list is anchored at the bottom-right corner of the button window.
                Game.Instance.PopupListbox.EndAddingItems( ZenmevelPoint.Create( (int)GameSmallButtonWindow.Instance.Bounds.xMax, (int)GameSmallButtonWindow.Instance.Bounds.yMax ), false );
                break;
            case GameSmallButtonType.NotesGalaxy:
                Game.Instance.InputMode = InputMode.PlanetNotes;
                break;
            case GameSmallButtonType.Map:
                if ( !IsLeftClick ) {
                    break;
                }
                // The galaxy view is only switched on when it is not already showing. The alerts
                // and context menu windows are then hidden for the next GUI frame.
                if ( !Game.Instance.ShowGalaxyView ) {
                    Game.Instance.ShowGalaxyView = true;
                    AlertsWindow.Instance.ShouldBeDrawnNextGUIFrame = false;
					ContextMenuWindow.Instance.ShouldBeDrawnNextGUIFrame = false;
                }
                break;
            case GameSmallButtonType.MinimapPlus:
                if ( !IsLeftClick ) {
                    break;
                }
                // MinimapSize is kept between 1 and 3. Each successful step is saved to disk
                // straight away. At the limit a "Buzz" sound plays and nothing is saved, so Plus
                // at size 3 only buzzes.
                if ( Game.Instance.GameSettings.MinimapSize < 3 ) {
                    Game.Instance.GameSettings.MinimapSize++;
                    Game.Instance.GameSettings.SaveToDisk();
                } else {
                    Game.Instance.PlaySound( "Buzz", SoundType.Interface );
                }

                break;
            case GameSmallButtonType.MinimapMinus:
                if ( !IsLeftClick ) {
                    break;
                }
                if ( Game.Instance.GameSettings.MinimapSize > 1 ) {
                    Game.Instance.GameSettings.MinimapSize--;
                    Game.Instance.GameSettings.SaveToDisk();
                } else {
                    Game.Instance.PlaySound( "Buzz", SoundType.Interface );
                }

                break;

        }

        // Played after the action, so a left click at the minimap size limit plays "Buzz" and then
        // the click sound.
        if ( this.ClickSound != "" ) {
            Game.Instance.PlaySound( this.ClickSound, SoundType.Interface );
        }
    }

    /// <summary>
    /// Returns at once whenever the context menu is set to draw in the next GUI frame.
    /// </summary>
    public void RenderTypeMouseOver( UnityRenderer R ) {
        if ( ContextMenuWindow.Instance.ShouldBeDrawnNextGUIFrame ) {
            return;
        }
    }

}
