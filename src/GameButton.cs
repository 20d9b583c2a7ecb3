/*
 * Runs one cell of the shared button grid in Game.Instance.ButtonRows. Assigning Type runs
 * InitializeType, which resets the cell's look; for menu and category types it also fills the rows
 * above with child cells, setting each child's Tag, SecondaryTag and ParentButton before its Type
 * so that the child initializes itself the same way. Enabling a Buy or Tech cell replays its click
 * to fill row 1, and disabling one clears row 1 and everything above, so one change can ripple
 * across the grid. DoTypeClicked turns clicks into remembered menu choices, GameCommand requests
 * or popup lists, HandleMouseover feeds tooltips and detail windows, and RenderSelf picks a tint
 * status, a cached layered texture and overlay text on every draw. Static fields hold state shared
 * by all cells: the omni-menu scroll offset, shared images, texture caches, and scratch
 * collections for the ship-list helpers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Zenmevel.Universal;

public class GameButton : IGameButton, IBoundedSelfRenderer
{
  #region class variables
  /// <summary>
  /// Scroll offset of the omnipotent buy menu, counted in steps of five entries (one grid column)
  /// and shared by every button. Scroll clicks change it, and the BuyTypeOmni layout skips the
  /// first 5 × OmniIndex entries of its list.
  /// </summary>
  private static int OmniIndex = 0;
  /// <summary>
  /// Upper limit for OmniIndex. It stays 0 until the first Scroll click computes it from the length
  /// of buy category 43, and any later click computes it again while it is still 0.
  /// </summary>
  private static int MaxOmniIndex = 0;
  /// <summary>
  /// Check-mark overlay for techs already unlocked. The first TechType initialization loads it, and
  /// RenderSelf layers it onto the cached checked tech textures.
  /// </summary>
  public static GameImage TechCheckImage = null;
  /// <summary>
  /// Background images shared by all buttons. They are loaded by whichever constructor finds them
  /// still null, so in practice the first button loads them once. Queue items, buy entries, tech
  /// entries and category tabs assign them to BgImage.
  /// </summary>
  private static GameImage imgQueue = null;
  private static GameImage imgBuy = null;
  private static GameImage imgTech = null;
  private static GameImage imgEmpty = null;

  /// <summary>
  /// Scratch storage shared by PopulateListboxForParentShipList and ShowHoverForShipList: a count
  /// per unit type and the list of those types, which is sorted after counting. Each call clears
  /// both first, so the contents are only valid until the next call of either method.
  /// </summary>
  private static readonly Dictionary<ForegroundUnitType, int> PopulateListboxForParentShipList_UnitTypeCounts = new Dictionary<ForegroundUnitType, int>();
  private static readonly List<ForegroundUnitType> PopulateListboxForParentShipList_UnitTypes = new List<ForegroundUnitType>();

  public const int BUTTON_WIDTH = 40;
  public const int BUTTON_HEIGHT = 35;
  public const int BUTTON_HEIGHT_AND_SPACING = 48;

  private const int OmniColumns = 10;

  /// <summary>
  /// Composite texture caches. RenderSelf fills each entry the first time that key is drawn and
  /// never replaces it. typeImages and typeAltImages are keyed by (int)GameButtonType, the buy and
  /// queue caches by unit type, and the tech caches by TechType. The Image and BgImage of the first
  /// button drawn under a key are baked into that entry for every later button with the same key.
  /// </summary>
  private static GameButton.GameButtonImage[] typeImages = new GameButton.GameButtonImage[32];
  private static GameButton.GameButtonImage[] typeAltImages = new GameButton.GameButtonImage[32];
  private static GameButton.GameButtonImage[] buyTypeImages = new GameButton.GameButtonImage[(int)ForegroundObjectType.Length];
  private static GameButton.GameButtonImage[] queueTypeImages = new GameButton.GameButtonImage[(int)ForegroundObjectType.Length];
  private static GameButton.GameButtonImage[] techTypeImages = new GameButton.GameButtonImage[407];
  private static GameButton.GameButtonImage[] techTypeCheckedImages = new GameButton.GameButtonImage[407];

  /// <summary>
  /// Sound played at the end of DoTypeClicked when it is not empty. InitializeType sets it per
  /// type, and a handler branch that returns early skips it.
  /// </summary>
  private string ClickSound = "";

  public GameImage Image = null;
  public GameImage ImageAlt = null; //this is paired with Image, the two are toggled i.e. Repeat/Once or Play/Pause
  private bool IsTagBased = false;
  public bool DrawTechCheck = false;
  public bool UseBuildHighlight = false;
  public bool IsHighlighted = false;
  /// <summary>
  /// Tag holds the object a tag-based type works on: a ForegroundUnitType, Buy, ForegroundObject,
  /// BuyQueueItem, TechType, or the int code of a scroll button. SecondaryTag, when it is an int,
  /// is a template index: readers treat a missing value as -1, non-negative values pick a modular
  /// template, and values of -100 or lower pick one of the player's saved ship designs.
  /// </summary>
  public object Tag = null, SecondaryTag = null; //parented approach
  /// <summary>
  /// The category or menu cell that placed this child. The TechType hover reads its Tag to tell
  /// whether the child belongs to the ship design hacking category.
  /// </summary>
  public GameButton ParentButton = null;
  /// <summary>
  /// When set, a disabled button renders as DisabledLight instead of DisabledFull. Mouseover also
  /// passes the flag on to the buy detail window.
  /// </summary>
  public bool AreAllDisabled = false;
  /// <summary>
  /// Forces the Red render status. A BuyQueueReset button copies it from
  /// Circle.UseAltColorForBuilding on every draw, so it flashes in step with that shared toggle.
  /// </summary>
  public bool IsRedFlash = false;
  /// <summary>
  /// Highest row index reached when this category tab laid out its shop. The Buy click reads it
  /// straight after assigning the tab's Type and places the build queue row one below it. Starts at
  /// 2, the first shop row.
  /// </summary>
  public int MaxShopY = 2;
  /// <summary>
  /// Label drawn over the button. Together with Image, it decides IsVisible for a button whose type
  /// is None.
  /// </summary>
  public string CenterText = "";
  public FontType CenterTextFont = FontType.SmallBold;

  public GameImage BgImage = null;
  /// <summary>
  /// Tint for CenterText. RenderSelf resets it to white after drawing the label, so a color set
  /// later in the same draw shows on the following draw.
  /// </summary>
  public Color BgColorToUse = ColorMath.White;

  private GameButtonType type = GameButtonType.None;
  /// <summary>
  /// Assigning the type the button already has does nothing, so a full re-run of InitializeType
  /// needs a detour through another type; ClearButtonRow does this by setting None. Set Tag and
  /// SecondaryTag before Type, because InitializeType reads them and clears them for types that are
  /// not tag-based.
  /// </summary>
  public GameButtonType Type
  {
    get { return this.type; }
    set
    {
      if (this.type == value)
        return;
      this.type = value;
      this.InitializeType();
    }
  }
  /// <summary>
  /// True when the button has an image, a non-empty label, or any type other than None.
  /// DoTypeClicked ignores clicks on buttons that are not visible.
  /// </summary>
  public bool IsVisible
  {
    get
    {
      return !(this.Image == null && !(this.CenterText != "")) || this.type != GameButtonType.None;
    }
  }

  private bool isEnabled = false;
  /// <summary>
  /// Only real changes do anything. Disabling a Buy or Tech button clears row 1 and above through
  /// DisableType. Enabling one replays its click through EnableType, which fills row 1, and the
  /// click handler can only pass its enabled check because isEnabled is stored first.
  /// </summary>
  public bool IsEnabled
  {
    get { return this.isEnabled; }
    set
    {
      if (this.isEnabled == value)
        return;
      this.isEnabled = value;
      if (!this.isEnabled)
        this.DisableType();
      else
        this.EnableType();
    }
  }

  /// <summary>
  /// Grid position of the cell. A BuyTypeOmni cell in column 0 is the only one allowed to set its
  /// group's default, and RenderSelf writes both values into its error report.
  /// </summary>
  public int Row = 0;
  public int Col = 0;
  public bool SkipMouseOver = false;

  private GUIStyle style = null;
  /// <summary>
  /// Tint status that every RenderSelf call chooses anew; it selects one of the pre-tinted textures
  /// in GameButtonImage.
  /// </summary>
  public GameButtonRenderStatus RenderStatus = GameButtonRenderStatus.Normal;

  #endregion

  #region structors

  /// <summary>
  /// Places the cell and runs the setup for its type. It then loads any of the four shared
  /// background images that are still null, and takes its GUI style from custom style 1 of the
  /// current skin.
  /// </summary>
  public GameButton( int Row, int Col, GameButtonType Type )
  {
    this.Row = Row;
    this.Col = Col;
    this.Type = Type;
    if ( GameButton.imgQueue == null )
      GameButton.imgQueue = Game.Instance.GetGameImage( "ButtonQueue", TextureWrapMode.Clamp );
    if ( GameButton.imgBuy == null )
      GameButton.imgBuy = Game.Instance.GetGameImage( "ButtonBuy", TextureWrapMode.Clamp );
    if ( GameButton.imgTech == null )
      GameButton.imgTech = Game.Instance.GetGameImage( "ButtonTech", TextureWrapMode.Clamp );
    if ( GameButton.imgEmpty == null )
      GameButton.imgEmpty = Game.Instance.GetGameImage( "ButtonEmpty", TextureWrapMode.Clamp );
    this.style = MainCameraLogic.Instance.CurrentSkin.customStyles[1];
  }

  #endregion

  #region initialization
  /// <summary>
  /// Rebuilds the button for its current type. It first resets every visual and state flag, then
  /// sets images, sound, label and enabled state case by case. A highlighted category tab also lays
  /// out its child buttons from row 2 up, and setting each child's Type runs this method again for
  /// that child. Types that are not tag-based have their tags and parent wiped at the end.
  /// </summary>
  private void InitializeType()
  {
    this.Image = null;
    this.CenterText = "";
    this.BgImage = null;
    // Goes through the IsEnabled setter. If the button was enabled and its new type is Buy or
    // Tech, DisableType clears row 1 and above during this reset.
    this.IsEnabled = false;
    this.DrawTechCheck = false;
    this.UseBuildHighlight = false;
    this.IsHighlighted = false;
    this.AreAllDisabled = false;
    this.IsRedFlash = false;
    try
    {
      switch (this.type)
      {
        // Tech and Buy share the map button image. Their enabled state is set from outside, and
        // enabling them fills row 1 through EnableType.
        case GameButtonType.Tech:
        case GameButtonType.Buy:
          this.Image = Game.Instance.GetGameImage("MapButton", TextureWrapMode.Clamp);
          break;
        case GameButtonType.Give:
          this.Image = Game.Instance.GetGameImage("GiveButton", TextureWrapMode.Clamp);
          this.ClickSound = "TabChange";
          break;
        case GameButtonType.Unload:
          this.Image = Game.Instance.GetGameImage("ButtonUnload", TextureWrapMode.Clamp);
          this.ClickSound = "TabChange";
          break;
        case GameButtonType.ConstructorQueue:
          this.Image = Game.Instance.GetGameImage("ButtonEmpty", TextureWrapMode.Clamp);
          this.ClickSound = "TabChange";
          break;
        // These three window buttons start enabled. The ship-list buttons above start disabled,
        // and RenderSelf enables them while their counts are above zero.
        case GameButtonType.OpenStatsWindow:
          this.Image = Game.Instance.GetGameImage("ButtonEmpty", TextureWrapMode.Clamp);
          this.ClickSound = "TabChange";
          this.IsEnabled = true;
          break;
        case GameButtonType.OpenPerPlayerControlsWindow:
          this.Image = Game.Instance.GetGameImage("ButtonEmpty", TextureWrapMode.Clamp);
          this.ClickSound = "TabChange";
          this.IsEnabled = true;
          break;
        case GameButtonType.SwitchBetweenGalaxyAndPlanetView:
          this.Image = Game.Instance.GetGameImage("ButtonEmpty", TextureWrapMode.Clamp);
          this.ClickSound = "TabChange";
          this.IsEnabled = true;
          break;
        case GameButtonType.ShipColony:
          this.Image = Game.Instance.GetGameImage("ButtonColony", TextureWrapMode.Clamp);
          this.ClickSound = "TabChange";
          break;
        case GameButtonType.ShipCommand:
          this.Image = Game.Instance.GetGameImage("ButtonCommand", TextureWrapMode.Clamp);
          this.ClickSound = "TabChange";
          break;
        case GameButtonType.ShipEngineer:
          this.Image = Game.Instance.GetGameImage("ButtonEngineer", TextureWrapMode.Clamp);
          this.ClickSound = "TabChange";
          break;
        case GameButtonType.ShipMobileBuilder:
          this.Image = Game.Instance.GetGameImage("ButtonMobileBuilder", TextureWrapMode.Clamp);
          this.ClickSound = "TabChange";
          break;
        case GameButtonType.ShipScience:
          this.Image = Game.Instance.GetGameImage("ButtonScience", TextureWrapMode.Clamp);
          this.ClickSound = "TabChange";
          break;
        case GameButtonType.ShipSpaceDock:
          this.Image = Game.Instance.GetGameImage("ButtonSpaceDock", TextureWrapMode.Clamp);
          this.ClickSound = "TabChange";
          break;
        case GameButtonType.Reactors:
          this.Image = Game.Instance.GetGameImage("ButtonReactors", TextureWrapMode.Clamp);
          this.ClickSound = "TabChange";
          break;
        case GameButtonType.LowPower:
          this.Image = Game.Instance.GetGameImage("ButtonLowPower", TextureWrapMode.Clamp);
          this.ClickSound = "TabChange";
          break;
        case GameButtonType.ShipScouts:
          this.Image = Game.Instance.GetGameImage("ButtonScouts", TextureWrapMode.Clamp);
          this.ClickSound = "TabChange";
          break;
        // The champion module text cell and its spacers have no image and stay enabled. RenderSelf
        // draws the menu text for ChampionModuleMenuText, and the spacers draw nothing of their
        // own.
        case GameButtonType.ChampionModuleMenuText:
        case GameButtonType.BuyMenuSpacer:
          this.Image = null;
          this.IsEnabled = true;
          break;
        // A single buyable entry. It expects a ForegroundUnitType Tag and, optionally, an int
        // template index in SecondaryTag. Without a valid Tag the method returns here, leaving a
        // blank cell that keeps its tags.
        case GameButtonType.BuyType:
          this.IsTagBased = true;
          if (this.Tag == null || !(this.Tag is ForegroundUnitType))
            return;
          ForegroundUnitType fgUnitType = (ForegroundUnitType)this.Tag;
          int SecondaryTagAsInt = -1;
          if (this.SecondaryTag != null && this.SecondaryTag is int)
            SecondaryTagAsInt = (int)this.SecondaryTag;
          this.ClickSound = "ButtonClick";
          this.BgImage = GameButton.imgBuy;
          this.CenterText = fgUnitType.Immutable.ButtonText;
          // Enabled only when the local player has the tech for this unit and template;
          // SecondaryTagAsInt stays -1 when no template is tagged.
          this.IsEnabled = Game.Instance.players[Game.Instance.relatedPlayer].GetHasTechForShipDesign(fgUnitType, SecondaryTagAsInt);
          this.Image = Game.Instance.GetGameImage("Buy/" + fgUnitType.Immutable.BuyText, TextureWrapMode.Clamp);
          // When no buy art exists for the unit, the fighter picture is used instead, and the
          // label becomes the unit's short name rather than its button text.
          if (this.Image == null)
          {
            this.Image = Game.Instance.GetGameImage("Buy/Fighter", TextureWrapMode.Clamp);
            this.CenterText = fgUnitType.Immutable.ShortName;
          }
          break;
        // A tab in row 1 for one Buy category. The first tab of a group to initialize becomes that
        // group's remembered choice in LastBuyGroupCategories. The remembered tab is highlighted,
        // and only that tab clears rows 2 and up and lays out its shop there.
        case GameButtonType.BuyTypeCategory:
          this.IsTagBased = true;
          if (this.Tag == null || !(this.Tag is Buy))
            return;
          this.IsEnabled = true;
          Buy buy = (Buy)this.Tag;
          this.CenterText = buy.ButtonText;
          this.CenterTextFont = FontType.TinyBold;
          this.ClickSound = "TabChange";
          this.BgImage = GameButton.imgEmpty;
          // With nothing selected, the tab appears but no shop is laid out, because the layout
          // filters entries by the first selected object.
          if (Game.Instance.selectedObjs.Count == 0)
            return;
          ForegroundObject fgObject = Game.Instance.selectedObjs[0];
          Player local = Game.Instance.players[Game.Instance.relatedPlayer];
          if ( !Game.Instance.LastBuyGroupCategories.ContainsKey( buy.Group ) )
            Game.Instance.LastBuyGroupCategories[buy.Group] = buy.Type;
          this.UseBuildHighlight = true;
          this.IsHighlighted = Game.Instance.LastBuyGroupCategories.ContainsKey(buy.Group) && Game.Instance.LastBuyGroupCategories[buy.Group] == buy.Type;
          if ( this.IsHighlighted )
          {
            // Rows 2 and up are cleared first so that every child gets a fresh Type assignment. A
            // child that was already BuyType would otherwise skip InitializeType and keep its old
            // look.
            this.ClearButtonRowAndAbove( 2 );

            // Hero module categories show a short text row instead of the shop unless the game
            // setting asks for the build menu. Clicking the highlighted tab then opens the ship
            // design screen instead.
            if ( buy.Group == "Hero" && buy.Type.ToString().Contains( "Modules" ) && !Game.Instance.GameSettings.ShowBuildMenuForModularShipsInsteadOfShipDesignButton )
            {
              //champion module sub-menu
              GameButton gb;
              int row = 2, col = 0;
              gb = Game.Instance.ButtonRows[row][col];
              gb.Tag = null;
              gb.SecondaryTag = null;
              gb.ParentButton = this;
              gb.Type = GameButtonType.ChampionModuleMenuText;
              ++col;
              gb = Game.Instance.ButtonRows[row][col];
              gb.Tag = null;
              gb.SecondaryTag = null;
              gb.ParentButton = this;
              gb.Type = GameButtonType.BuyMenuSpacer;
              ++col;
              gb = Game.Instance.ButtonRows[row][col];
              gb.Tag = null;
              gb.SecondaryTag = null;
              gb.ParentButton = this;
              gb.Type = GameButtonType.BuyMenuSpacer;
              ++col;
            }
            else
            {
              // Shop layout. It picks one of three arrangements: one row per ship with its
              // templates and designs, a grid of subcategories, or a paged flat list. The deepest
              // row reached is then stored in MaxShopY.
              GameButton gb;
              ForegroundUnitType shopUnitType;
              Player player = Game.Instance.players[Game.Instance.relatedPlayer];
              int row2 = 2, row = 2, col = 0, maxRow = 2;
              bool skipColIncrement = false;
              // First pass, which decides template mode. It turns on as soon as an included
              // subtype that is not built by direct placement has modular ship templates, or the
              // player owns a saved design whose parent ship type is that subtype. This pass reads
              // DatabaseContent.UnitTypes, while the layouts below read the local player's
              // UnitTypes.
              foreach (ForegroundObjectType type in buy.SubTypes)
              {
                if (DatabaseContent.UnitTypes[ (int) type ] != null )
                {
                  shopUnitType = DatabaseContent.UnitTypes[ (int) type ];
                  if ( shopUnitType.Immutable.BuiltViaDirectPlacement )
                    continue;
                  if ( !this.HelperGetShouldActuallyIncludeBuyButtonFor( fgObject, shopUnitType, player ) )
                    continue;
                  if ( shopUnitType.Immutable.ModularShipTemplates != null
                    && shopUnitType.Immutable.ModularShipTemplates.Length > 0 )
                  {
                    skipColIncrement = true;
                    break;
                  }
                  else
                  {
                    if ( player != null && player.GalaxySettings != null && player.GalaxySettings.ShipDesigns != null )
                    {
                      for ( int j = 0; j < player.GalaxySettings.ShipDesigns.Count; ++j )
                      {
                        if ( player.GalaxySettings.ShipDesigns[j].Design.ParentShipType == type )
                        {
                          skipColIncrement = true;
                          break;
                        }
                      }
                      if ( skipColIncrement )
                      {
                        break;
                      }
                    }
                  }
                }
              }
              shopUnitType = null;
              // Template mode. Each included subtype gets its own row, starting at 2: column 0
              // holds the plain unit, then one cell per template, then one cell per saved design
              // of that unit. Example: three included subtypes use rows 2, 3 and 4, and maxRow
              // ends at 5 because it rises once per subtype from 2.
              if ( skipColIncrement )
              {
                maxRow = row;
                bool firstShipType = true;
                for ( int i = 0; i < buy.SubTypes.Count; ++i )
                {
                  ForegroundObjectType type = buy.SubTypes[i];
                  shopUnitType = local.UnitTypes[ (int) type ];
                  if ( !this.HelperGetShouldActuallyIncludeBuyButtonFor( fgObject, shopUnitType, player ) )
                    continue;
                  ++maxRow;
                  if ( firstShipType == true )
                    firstShipType = false;
                  else
                    ++row;
                  col = 0;
                  // Running out of rows or columns stops this layout at the current entry; the
                  // cells already placed stay.
                  if ( Game.Instance.ButtonRows.Count <= row )
                  {
                    this.Helper_LogNotEnoughRowsFor( this.type, skipColIncrement, type );
                    break;
                  }
                  if ( Game.Instance.ButtonRows[row].Length <= col )
                  {
                    this.Helper_LogNotEnoughColumnsFor( this.type, skipColIncrement, type );
                    break;
                  }
                  gb = Game.Instance.ButtonRows[row][col];
                  gb.Tag = shopUnitType;
                  gb.SecondaryTag = null;
                  gb.ParentButton = this;
                  gb.Type = GameButtonType.BuyType;
                  ++col;
                  // Templates fill columns from 1 onward with SecondaryTag set to the template
                  // index, so column 1 is template 0. AI-only templates get no button but still
                  // use up their column, which leaves that cell blank.
                  if ( shopUnitType.Immutable.ModularShipTemplates != null
                    && !shopUnitType.Immutable.BuiltViaDirectPlacement )
                  {
                    while ( col - 1 < shopUnitType.Immutable.ModularShipTemplates.Length
                      && col < Game.Instance.ButtonRows[row].Length )
                    {
                      if ( shopUnitType.Immutable.ModularShipTemplates[col - 1].GetIsAIOnly() )
                      {
                        //don't show
                      }
                      else
                      {
                        gb = Game.Instance.ButtonRows[row][col];
                        gb.Tag = shopUnitType;
                        gb.SecondaryTag = col - 1;
                        gb.ParentButton = this;
                        gb.Type = GameButtonType.BuyType;
                      }
                      ++col;
                    }
                    // Saved designs follow the templates. Each one's SecondaryTag is -((player
                    // number + 1) × 100 + n), where n counts this unit's designs from 0. Example:
                    // player 0's first two designs get -100 and -101, and player 2's first gets
                    // -300, so these values always stay below both -1 and the template indices.
                    ModularShipTemplate virtualTemplate;
                    int virtualTemplateCounter = 0;
                    int negativeTagOffset = ( ( player.Number + 1 ) * 100 );
                    for ( int designsIndex = 0;
                      designsIndex < player.GalaxySettings.ShipDesigns.Count && col < Game.Instance.ButtonRows[row].Length;
                      ++designsIndex )
                    {
                      virtualTemplate = player.GalaxySettings.ShipDesigns[designsIndex].Design;
                      if ( virtualTemplate.ParentShipType == shopUnitType.Immutable.Type )
                      {
                        gb = Game.Instance.ButtonRows[row][col];
                        gb.Tag = shopUnitType;
                        gb.SecondaryTag = -( negativeTagOffset + virtualTemplateCounter );
                        gb.ParentButton = this;
                        gb.Type = GameButtonType.BuyType;
                        ++col;
                        ++virtualTemplateCounter;
                      }
                    }
                  }
                }
              }
              else if ( buy.SubCategories.Length > 0 )
              {
                if ( buy.SubCategoryBuys == null )
                {
                  buy.SubCategoryBuys = new Buy[buy.SubCategories.Length];
                  for ( int index = 0; index < buy.SubCategoryBuys.Length; ++index )
                    buy.SubCategoryBuys[index] = DatabaseContent.BuyCategories[(int) buy.SubCategories[index]];
                }
                // The column count comes from the first subcategory's length only, so entries
                // beyond it in longer subcategories are not shown. Example with two subcategories
                // of three entries each: positions 0, 1 and 2 give columns 0, 1 and 2, with the
                // first subcategory in row 2 and the second in row 3.
                int maxSubIndex = buy.SubCategoryBuys[0].SubTypes.Count;
                for ( int sub = 0; sub < maxSubIndex; ++sub )
                {
                  for ( int category = 0; category < buy.SubCategoryBuys.Length; ++category )
                  {
                    if ( buy.SubCategoryBuys.Length <= category )
                      continue;
                    if ( buy.SubCategoryBuys[category].SubTypes.Count <= sub )
                      continue;
                    ForegroundObjectType st = buy.SubCategoryBuys[category].SubTypes[sub];
                    shopUnitType = local.UnitTypes[ (int) st ];
                    if ( !this.HelperGetShouldActuallyIncludeBuyButtonFor( fgObject, shopUnitType, player ) )
                      continue;
                    // Each later subcategory moves one row down. Returning to subcategory 0 at a
                    // new position resets to row 2 and moves one column right.
                    if ( sub > 0 || category > 0 )
                    {
                      if ( category > 0 )
                        ++row;
                      else
                      {
                        row = row2;
                        ++col;
                      }
                    }
                    if ( row > maxRow )
                      maxRow = row;
                    if ( Game.Instance.ButtonRows.Count <= row )
                    {
                      this.Helper_LogNotEnoughRowsFor( this.type, skipColIncrement, st );
                      // These breaks only leave the inner loop over subcategories, so the next
                      // position is still tried.
                      break;
                    }
                    if ( Game.Instance.ButtonRows[row].Length <= col )
                    {
                      this.Helper_LogNotEnoughColumnsFor( this.type, skipColIncrement, st );
                      break;
                    }
                    gb = Game.Instance.ButtonRows[row][col];
                    gb.Tag = shopUnitType;
                    gb.SecondaryTag = null;
                    gb.ParentButton = this;
                    gb.Type = GameButtonType.BuyType;
                  }
                }
              }
              else
              {
                // Paged flat list. Each entry normally opens a new column. An entry instead drops
                // one row under the previous included entry when it is marked as stacked, or when
                // it is a triangle, bonus-fleet or scout ship with the same ShipType as that
                // entry. A page is 20 columns; columns before PageOffset × 20 are counted but not
                // placed.
                bool firstShipType = true;
                int ind = buy.PageOffset * 20;
                int sub = 0;
                ShipType previousType = ShipType.None;
                bool needsToApplyColOffset = true;
                foreach (ForegroundObjectType unitTypeID in buy.SubTypes)
                {
                  shopUnitType = local.UnitTypes[(int) unitTypeID];
                  bool isBonusOrTriangleShip = shopUnitType.Immutable.ShipType == ShipType.Fleet_Starship ||
                                               shopUnitType.Immutable.ShipType == ShipType.ZenithStarship ||
                                               shopUnitType.Immutable.ShipType == ShipType.SpireStarship;
                  if (!this.HelperGetShouldActuallyIncludeBuyButtonFor(fgObject, shopUnitType, player))
                    continue;
                  bool incSub = false;
                  if (firstShipType)
                    firstShipType = false;
                  else if (shopUnitType.Immutable.IsStackedOnPriorBuyEntry ||
                           (shopUnitType.Immutable.IsTriangleOrBonusFleetShip ||
                            shopUnitType.Immutable.ShipType == ShipType.Scout) &&
                           shopUnitType.Immutable.ShipType == previousType)
                    ++row;
                  else
                  {
                    row = row2;
                    ++sub;
                    incSub = true;
                  }
                  previousType = shopUnitType.Immutable.ShipType;
                  // Example: PageOffset 1 gives ind 20, so columns 0 to 19 are skipped. Column 20
                  // is drawn in grid column 0, because the first placed entry does not advance
                  // col.
                  if (sub < ind)
                    continue;
                  if (needsToApplyColOffset)
                    needsToApplyColOffset = false;
                  else if (incSub)
                    ++col;
                  if (row > maxRow)
                    maxRow = row;
                  if (Game.Instance.ButtonRows.Count <= row)
                  {
                    this.Helper_LogNotEnoughRowsFor(this.type, skipColIncrement, unitTypeID);
                    break;
                  }
                  if (Game.Instance.ButtonRows[row].Length <= col)
                  {
                    this.Helper_LogNotEnoughColumnsFor(this.type, skipColIncrement, unitTypeID);
                    break;
                  }
                  gb = Game.Instance.ButtonRows[row][col];
                  gb.Tag = shopUnitType;
                  gb.SecondaryTag = null;
                  gb.ParentButton = this;
                  gb.Type = GameButtonType.BuyType;
                }
              }
              // The Buy click reads this value right after assigning the tab's Type, to place the
              // build queue row.
              this.MaxShopY = maxRow;
            }
          }
          break;
        // Omnipotent buy tab. It lists its Buy's entries five per column in rows 2 to 6, starting
        // at column 1, with scroll buttons in columns 0 and 11. Entries are filtered without a
        // building object, so the builder's type limit and the bonus-type check do not apply.
        case GameButtonType.BuyTypeOmni:
          this.IsTagBased = true;
          if (this.Tag == null || !(this.Tag is Buy))
            return;
          this.IsEnabled = true;
          Buy buySub = (Buy)this.Tag;
          this.CenterText = buySub.ButtonText;
          this.ClickSound = "TabChange";
          this.BgImage = GameButton.imgBuy;
          // Only the button in column 0 sets the default. The lookup below first checks that a
          // value exists for the group.
          if (this.Col == 0 && Game.Instance.LastBuyGroupCategories.ContainsKey(buySub.Group) == false)
            Game.Instance.LastBuyGroupCategories[buySub.Group] = buySub.Type;
          this.UseBuildHighlight = true;
          this.IsHighlighted = Game.Instance.LastBuyGroupCategories.ContainsKey(buySub.Group) && Game.Instance.LastBuyGroupCategories[buySub.Group] == buySub.Type;
          if (!this.IsHighlighted)
            break;
          // Scroll codes: 1 and 2 move one column back or forward, and 3 and 4 move ten;
          // DoTypeClicked reads them. Each Image is assigned after Type because InitializeType
          // sets Image to null and does not set one for Scroll.
          this.ClearButtonRowAndAbove(2);
          GameButton gButton = Game.Instance.ButtonRows[2][0];
          gButton.ParentButton = this;
          gButton.Tag = 1;
          gButton.SecondaryTag = null;
          gButton.Type = GameButtonType.Scroll;
          gButton.Image = Game.Instance.GetGameImage( "BuyQueuePlay", TextureWrapMode.Clamp );
          gButton = Game.Instance.ButtonRows[3][0];
          gButton.ParentButton = this;
          gButton.Tag = 3;
          gButton.SecondaryTag = null;
          gButton.Type = GameButtonType.Scroll;
          gButton.Image = Game.Instance.GetGameImage("BuyQueueOnce", TextureWrapMode.Clamp);
          ForegroundUnitType omniUnitType;
          Player omniPlayer = Game.Instance.players[Game.Instance.relatedPlayer];
          int startRow = 2, omniRow = 2, omniCol = 0, omniMaxRow = 2;
          bool isFirstOmniType = true;
          int omniItemIndex = 0;
          ++omniCol;
          foreach (ForegroundObjectType subType in buySub.SubTypes)
          {
            // Skipped entries raise omniItemIndex whether or not they pass the filter, while shown
            // entries raise it only when included. Example: OmniIndex 2 skips the first ten
            // SubTypes, then places entries until omniItemIndex passes 5 × 12 = 60.
            if (omniItemIndex < 5 * GameButton.OmniIndex)
            {
              ++omniItemIndex;
            }
            else
            {
              if (omniItemIndex <= 5 * (10 + GameButton.OmniIndex))
              {
                omniUnitType = omniPlayer.UnitTypes[(int) subType];
                if (this.HelperGetShouldActuallyIncludeBuyButtonFor((ForegroundObject) null, omniUnitType, omniPlayer))
                {
                  // Rows run from 2 to 6. After row 6, the next entry starts a new column back at
                  // row 2.
                  if (isFirstOmniType)
                    isFirstOmniType = false;
                  else if (omniRow <= 5)
                    ++omniRow;
                  else
                  {
                    omniRow = startRow;
                    ++omniCol;
                  }
                  if (omniRow > omniMaxRow)
                    omniMaxRow = omniRow;
                  if (Game.Instance.ButtonRows[omniRow].Length <= omniCol)
                    break;
                  // A Fighter entry gets a button only in row 2. Elsewhere it still takes its
                  // cell, which stays empty.
                  if (omniUnitType.Immutable.Type != ForegroundObjectType.Fighter || omniRow <= 2)
                  {
                    gButton = Game.Instance.ButtonRows[omniRow][omniCol];
                    gButton.Tag = omniUnitType;
                    gButton.SecondaryTag = null;
                    gButton.ParentButton = this;
                    gButton.Type = GameButtonType.BuyType;
                  }
                  ++omniItemIndex;
                }
              }
              else
                break;
            }
          }
          // The right-hand scroll buttons are written into column 11 after the entries, so they
          // replace any entry that landed there.
          gButton = Game.Instance.ButtonRows[2][11];
          gButton.ParentButton = this;
          gButton.Tag = 2;
          gButton.SecondaryTag = null;
          gButton.Type = GameButtonType.Scroll;
          gButton.Image = Game.Instance.GetGameImage("BuyQueuePlay", TextureWrapMode.Clamp);
          gButton = Game.Instance.ButtonRows[3][11];
          gButton.ParentButton = this;
          gButton.Tag = 4;
          gButton.SecondaryTag = null;
          gButton.Type = GameButtonType.Scroll;
          gButton.Image = Game.Instance.GetGameImage("BuyQueueOnce", TextureWrapMode.Clamp);
          this.MaxShopY = omniMaxRow;
          break;
        case GameButtonType.Scroll:
          this.IsTagBased = true;
          this.ClickSound = "ButtonClick";
          this.IsEnabled = true;
          break;
        // Image is the repeat icon and ImageAlt the once icon. RenderSelf shows Image while the
        // tagged object's queue loops and ImageAlt while it does not.
        case GameButtonType.BuyQueueType:
          this.IsTagBased = true;
          if (this.Tag == null || !(this.Tag is ForegroundObject))
            return;
          this.Image = Game.Instance.GetGameImage("BuyQueueRepeat", TextureWrapMode.Clamp);
          this.ImageAlt = Game.Instance.GetGameImage("BuyQueueOnce", TextureWrapMode.Clamp);
          this.ClickSound = "ButtonClick";
          break;
        // Image (pause) is shown while the tagged object's queue is enabled, and ImageAlt (play)
        // while it is paused.
        case GameButtonType.BuyQueuePlayPause:
        case GameButtonType.ProductionPlayPause:
          this.IsTagBased = true;
          this.Image = Game.Instance.GetGameImage( "BuyQueuePause", TextureWrapMode.Clamp );
          this.ImageAlt = Game.Instance.GetGameImage( "BuyQueuePlay", TextureWrapMode.Clamp );
          this.ClickSound = "ButtonClick";
          break;
        case GameButtonType.BuyQueueReset:
          this.Image = Game.Instance.GetGameImage("BuyQueueReset", TextureWrapMode.Clamp);
          this.ClickSound = "ButtonClick";
          break;
        // One entry of a build queue, tagged with its BuyQueueItem. It takes its picture and label
        // from the prototype of the type being built, falling back to the fighter art the same way
        // BuyType does.
        case GameButtonType.BuyQueueItemDisplay:
          this.IsTagBased = true;
          if (this.Tag == null || !(this.Tag is BuyQueueItem))
            return;
          BuyQueueItem bqi = (BuyQueueItem)this.Tag;
          ForegroundUnitType item = DatabaseContent.FgPrototypes[(int)bqi.TypeToBuild].UnitData;
          this.CenterText = item.Immutable.ButtonText;
          this.Image = Game.Instance.GetGameImage("Buy/" + item.Immutable.BuyText, TextureWrapMode.Clamp);
          if (this.Image == null)
          {
            this.Image = Game.Instance.GetGameImage("Buy/Fighter", TextureWrapMode.Clamp);
            this.CenterText = item.Immutable.ShortName;
          }
          this.ClickSound = "ButtonClick";
          this.BgImage = GameButton.imgQueue;
          break;
        // The check overlay is loaded before the tag test, so it already exists for any later
        // checked tech cell.
        case GameButtonType.TechType:
          if (GameButton.TechCheckImage == null)
            GameButton.TechCheckImage = Game.Instance.GetGameImage("Tech/Check", TextureWrapMode.Clamp);
          this.IsTagBased = true;
          if (this.Tag == null || !(this.Tag is TechType))
            return;
          Tech tt = DatabaseContent.TechPrototypes[(int)this.Tag];
          this.Image = Game.Instance.GetGameImage("Tech/" + tt.ImageName, TextureWrapMode.Clamp);
          this.ClickSound = "ButtonClick";
          this.BgImage = GameButton.imgTech;
          break;
        // Tab for a tech category. Only groups Amendment through Tier3 remember a choice in
        // LastTechGroupCategories; tabs of other groups are never highlighted. The remembered tab
        // lays out its techs from row 2: each new tech opens a column unless it is stacked on the
        // prior entry.
        case GameButtonType.TechTypeCategory:
          this.IsTagBased = true;
          if (this.Tag == null || !(this.Tag is TechType))
            return;
          this.IsEnabled = true;
          Tech tech = DatabaseContent.TechPrototypes[(int)this.Tag];
          this.Image = Game.Instance.GetGameImage("Tech/" + tech.ImageName, TextureWrapMode.Clamp);
          this.ClickSound = "TabChange";
          this.CenterText = tech.ButtonText;
          this.CenterTextFont = FontType.TinyBold;
          this.BgImage = GameButton.imgEmpty;
          this.UseBuildHighlight = true;
          if (tech.Group >= TechGroup.Amendment && tech.Group <= TechGroup.Tier3)
            this.IsHighlighted = Game.Instance.LastTechGroupCategories[(int)tech.Group] == tech.Type;
          else
            this.IsHighlighted = false;
          Player localPlayer = Game.Instance.players[Game.Instance.relatedPlayer];
          if ( this.IsHighlighted )
          {
            this.ClearButtonRowAndAbove( 2 );
            GameButton localGB;
            Tech candidateTech;
            ShipType candidateShipType;
            int row = 2, newRow = 2, col = 0, maxRow = 2;
            List<TechType> subTypesList = tech.SubTypes;
            // Ship design hacking categories take their sub-techs from the current planet instead
            // of the fixed list.
            if (tech.IsShipDesignHackingCategory)
              subTypesList = tech.GetEffectiveSubTypeListForPlanet(Game.Instance.LocalCurrentPlanetNonSim);
            if (subTypesList != null)
            {
              bool isFirstTech = true;
              foreach (TechType separatedType in subTypesList)
              {
                // Techs with no prototype or no ship type are skipped. For categories other than
                // hacking, so are bonus ship types the local player cannot use.
                if (DatabaseContent.TechPrototypes[(int) separatedType] == null)
                  continue;
                if (DatabaseContent.TechShipTypes[(int) separatedType] == ShipType.None)
                  continue;
                candidateTech = DatabaseContent.TechPrototypes[(int) separatedType];
                candidateShipType = DatabaseContent.TechShipTypes[(int) separatedType];
                if (!tech.IsShipDesignHackingCategory && DatabaseContent.BonusShipTypeDictionary[(int) candidateShipType] &&
                    !localPlayer.GetCanUseBonusType(candidateShipType))
                  continue;
                if (isFirstTech)
                  isFirstTech = false;
                else if (candidateTech.IsStackedOnPriorBuyEntry)
                  ++newRow;
                else
                {
                  newRow = row;
                  ++col;
                }
                if (newRow > maxRow)
                  maxRow = newRow;
                if (Game.Instance.ButtonRows[newRow].Length <= col)
                  break;
                // Type is assigned before DrawTechCheck and IsEnabled because InitializeType
                // resets both. A tech is enabled only if it is not yet unlocked and its
                // prerequisite is none or already unlocked.
                localGB = Game.Instance.ButtonRows[newRow][col];
                localGB.Tag = separatedType;
                localGB.SecondaryTag = null;
                localGB.Type = GameButtonType.TechType;
                localGB.DrawTechCheck = localPlayer.UnlockedTechTypes.Contains(separatedType);
                localGB.IsEnabled = !localGB.DrawTechCheck &&
                                    (candidateTech.Prerequisite == TechType.None ||
                                     localPlayer.UnlockedTechTypes.Contains(candidateTech.Prerequisite));
                localGB.ParentButton = this;
                // A hacking tech stays enabled only when the current planet was ship-design
                // hacked, still has bonus unlocks left for the local player, and has an orbital
                // command station that is not owned by an AI player.
                if (localGB.IsEnabled && tech.IsShipDesignHackingCategory)
                {
                  if (!( Game.Instance.LocalCurrentPlanetNonSim != null
                    && Game.Instance.LocalCurrentPlanetNonSim.PreviouslyPerformedHackingTypes.Contains( HackerType.ShipDesignHacker )
                    && Game.Instance.LocalCurrentPlanetNonSim.RemainingBonusShipTypeUnlocksByPlayer[Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor )] > 0 
                    && Game.Instance.LocalCurrentPlanetNonSim.OrbitalCommandStation != null )
                     || Game.Instance.LocalCurrentPlanetNonSim.OrbitalCommandStation.UnitData.Player.Type == PlayerType.AI )
                    localGB.IsEnabled = false;
                }
              }
            }
          }
          break;
      }
    }
    catch (Exception ex)
    {
      // Logs which type failed, then rethrows so callers still see the exception.
      ZenmevelDebugging.ZenmevelDebugLog("GameButton InitializeType exception occurred in switch statement, type: " + this.type, Verbosity.Displayed);
      throw ex;
    }
    // Tag-based types keep their tags. For every other type, Tag, SecondaryTag and ParentButton
    // are cleared so the plain button holds no references from an earlier use. The early returns
    // above only happen in tag-based cases.
    if (this.IsTagBased)
      return;
    this.Tag = null;
    this.SecondaryTag = null;
    this.ParentButton = null;
  }
  #endregion
  #region helpers
  private void Helper_LogNotEnoughColumnsFor( GameButtonType gameButtonType, bool templateMode, ForegroundObjectType buyType )
  {
  }

  /// <summary>
  /// Writes a debug line naming the button type, whether template mode was on, and the unit type
  /// that did not fit.
  /// </summary>
  private void Helper_LogNotEnoughRowsFor( GameButtonType gameButtonType, bool templateMode, ForegroundObjectType buyType )
  {
    ZenmevelDebugging.ZenmevelDebugLog( "Please Report To Developer: Not Enough Rows For " + gameButtonType + "," + templateMode.ToString() + "," + buyType );
  }

  /// <summary>
  /// Decides whether a unit appears on a buy menu. With a building object, a builder limited to one
  /// type shows only that type, and a unit below ship level 5 of a bonus ship type needs the player
  /// to be able to use that type unless it is a mercenary. For any builder, units hidden until
  /// unlocked need their prerequisite, and fabricator-capped units need the team to hold that
  /// fabricator.
  /// </summary>
  private bool HelperGetShouldActuallyIncludeBuyButtonFor( ForegroundObject BuildingObject, ForegroundUnitType UnitDataToBuild, Player BuildingPlayer )
  {
    if ( BuildingObject != null )
    {
      if ( BuildingObject.UnitData.Immutable.BuildLimitedToType != ForegroundObjectType.None &&
           BuildingObject.UnitData.Immutable.BuildLimitedToType != UnitDataToBuild.Immutable.Type )
        return false;
      else if ( UnitDataToBuild.Immutable.ShipLevel < 5 )
      {
        if ( DatabaseContent.BonusShipTypeDictionary[ (int)UnitDataToBuild.Immutable.ShipType ]
               && !BuildingPlayer.GetCanUseBonusType( UnitDataToBuild.Immutable.ShipType ) 
               && !UnitDataToBuild.Immutable.IsMercenaryShip
         )
          return false;
      }
    }
    if ( UnitDataToBuild.Immutable.DoNotShowUnlessUnlocked && !UnitDataToBuild.Immutable.GetDoesPlayerHavePrerequisite( BuildingPlayer ) )
      return false;
    else if ( UnitDataToBuild.Immutable.ShipCapIsAlwaysZeroUnlessThisFabricatorIsHeld != ForegroundObjectType.None
          && !ForegroundUnitType.GetDoesPlayerTeamHaveAnyOfThisFabricator( BuildingPlayer.Number, UnitDataToBuild.Immutable.ShipCapIsAlwaysZeroUnlessThisFabricatorIsHeld ) )
      return false;
    else if ( UnitDataToBuild.Immutable.SpecialModuleType.GetShouldNotShowOnBuyMenuIfPrereqLocked() 
          && !UnitDataToBuild.Immutable.GetDoesPlayerHavePrerequisite( BuildingPlayer ) )
    {
      // Modules hidden while locked are dropped only when the prerequisite tech's own prerequisite
      // is also missing. Such a module therefore still shows when the player is one unlock away
      // from it.
      Tech prereqTech = DatabaseContent.TechPrototypes[ (int)UnitDataToBuild.Immutable.Prerequisite ];
      if ( prereqTech.Prerequisite != TechType.None
        && !BuildingPlayer.UnlockedTechTypes.Contains( prereqTech.Prerequisite ) )
        return false;
    }
    return true;
  }


  #endregion


  #region enabling
  /// <summary>
  /// Runs when the button becomes disabled. A Buy or Tech button takes down the menus it built by
  /// clearing row 1 and everything above.
  /// </summary>
  private void DisableType()
  {
    switch (this.type)
    {
      case GameButtonType.Tech:
      case GameButtonType.Buy:
        this.ClearButtonRowAndAbove(1);
        break;
    }
  }

  /// <summary>
  /// Runs when the button becomes enabled. A Buy or Tech button replays a left click that does not
  /// count as a player click, so row 1 fills with its categories without resetting the input mode.
  /// </summary>
  private void EnableType()
  {
    switch (this.type)
    {
      case GameButtonType.Buy:
        this.DoTypeClicked(true, false);
        break;
      case GameButtonType.Tech:
        this.DoTypeClicked(true, false);
        break;
    }
  }
  #endregion

  #region clearing

  /// <summary>
  /// Resets every cell of one row of Game.Instance.ButtonRows, whichever button calls it. Disabling
  /// comes first, so a Buy or Tech cell in the row also clears row 1 and up through DisableType.
  /// Setting None then runs InitializeType, which clears images, labels and flags.
  /// </summary>
  public void ClearButtonRow(int RowIndex)
  {
    GameButton[] ButtonRow = Game.Instance.ButtonRows[RowIndex];
    foreach (GameButton gb in ButtonRow)
    {
      gb.IsEnabled = false;
      gb.Type = GameButtonType.None;
    }
  }

  /// <summary>
  /// Clears every row from RowIndex up to the last row. A RowIndex at or past the row count clears
  /// nothing.
  /// </summary>
  public void ClearButtonRowAndAbove(int RowIndex)
  {
    while (RowIndex < Game.Instance.ButtonRows.Count)
    {
      this.ClearButtonRow(RowIndex);
      ++RowIndex;
    }
  }

  #endregion

  #region clicking
  /// <summary>
  /// Handles a left or right click. IsPlayerClick is false when EnableType replays a click, and a
  /// true value also puts input back into Normal mode. Clicks are ignored on invisible or disabled
  /// buttons and while no planet is shown. Most branches return early on a right click or a bad
  /// tag, which also skips the click sound.
  /// </summary>
  public void DoTypeClicked(bool IsLeftClick, bool IsPlayerClick)
  {
    if ( !this.IsVisible || !this.IsEnabled 
      || Game.Instance.LocalCurrentPlanetNonSim == null )
      return;
    if (IsPlayerClick)
      Game.Instance.InputMode = InputMode.Normal;
    switch (this.type)
    {
      case GameButtonType.Scroll:
        if (!IsLeftClick)
          return;
        // The maximum scroll is ceil(entries / 5) − 10, the number of five-entry columns beyond
        // the ten visible ones. Example: 73 entries give (73 − 3) / 5 − 10 = 4, plus 1 for the
        // remainder of 3, so 5.
        if (GameButton.MaxOmniIndex == 0)
        {
          GameButton.MaxOmniIndex = (DatabaseContent.BuyCategories[43].SubTypes.Count - DatabaseContent.BuyCategories[43].SubTypes.Count % 5) / 5 - 10;
          if (DatabaseContent.BuyCategories[43].SubTypes.Count % 5 > 0)
            ++GameButton.MaxOmniIndex;
        }
        // Code 1 steps one column back and code 2 one forward. Code 3 jumps ten back, stopping at
        // 0, and code 4 jumps ten forward, capped at MaxOmniIndex.
        switch ((int) this.Tag)
        {
          case 1:
            if (GameButton.OmniIndex > 0)
            {
              --GameButton.OmniIndex;
              break;
            }
            break;
          case 2:
            if (GameButton.OmniIndex < GameButton.MaxOmniIndex)
            {
              ++GameButton.OmniIndex;
              break;
            }
            break;
          case 3:
            if (GameButton.OmniIndex > 9)
            {
              GameButton.OmniIndex -= 10;
              break;
            }
            GameButton.OmniIndex = 0;
            break;
          case 4:
            GameButton.OmniIndex += 10;
            if (GameButton.OmniIndex > GameButton.MaxOmniIndex)
            {
              GameButton.OmniIndex = GameButton.MaxOmniIndex;
              break;
            }
            break;
        }
        // Marks the selection as changed and asks for a frame; the omni layout in InitializeType
        // reads OmniIndex when it is built.
        Game.Instance.SelectedChangedNonSim = true;
        Game.IsThereAnyReasonToDrawAFrameRightNow = true;
        break;
      case GameButtonType.Tech:
        if ( !IsLeftClick )
          return;
        // Fills row 1 with one category tab for each available tech type of the first selected
        // object that has sub-techs. A hacking category also needs sub-techs available on that
        // object's planet. A unit with no tech types gets the buzz sound.
        GameButton[] position1Set = Game.Instance.ButtonRows[1];
        this.ClearButtonRowAndAbove( 1 );
        if ( Game.Instance.selectedObjs.Count == 0 )
          return;
        if (Game.Instance.selectedObjs[0].UnitData.Immutable.AvailableTechTypes.Length == 0)
        {
          Game.Instance.PlaySound("Buzz", SoundType.Interface);
          return;
        }
        TechType[] availableTechTypes = Game.Instance.selectedObjs[0].UnitData.Immutable.AvailableTechTypes;
        int categoryIndex = 0;
        GameButton gb;
        Tech typeTech;
        foreach (TechType techType in availableTechTypes)
        {
          typeTech = DatabaseContent.TechPrototypes[ (int) techType ];
          if (typeTech.SubTypes.Count == 0)
            continue;
          if ( typeTech.IsShipDesignHackingCategory
            && !typeTech.GetHasSubTypesAvailableForPlanet( Game.Instance.selectedObjs[ 0 ].CurrentPlanet ) )
            continue;
          gb = position1Set[categoryIndex];
          gb.Tag = techType;
          gb.SecondaryTag = null;
          gb.Type = GameButtonType.TechTypeCategory;
          gb.ParentButton = this;
          ++categoryIndex;
        }
        break;
      // Builds the buy menu for the first selected object. Row 1 gets one tab per usable buy
      // category, and the highlighted tab lays out its shop in rows 2 and up. The build queue
      // controls then go in the row after the shop.
      case GameButtonType.Buy:
        if ( !IsLeftClick )
          return;
        // Clearing first returns every cell to None, so assigning a tab's Type below always runs
        // InitializeType, even when the tab keeps its old type.
        this.ClearButtonRowAndAbove( 1 );
        if ( Game.Instance.selectedObjs[ 0 ].UnitData.Immutable.BuyCategories.Length == 0 )
        {
          Game.Instance.PlaySound( "Buzz", SoundType.Interface );
          return;
        }
        ForegroundObject fg = Game.Instance.selectedObjs[ 0 ];
        BuyCategory[] buyCategories = fg.UnitData.Immutable.BuyCategories;
        int buttonIndex = 0;
        GameButton gButton;
        Buy buyCategory;
        int queueRow = 2;
        Player local = Game.Instance.players[Game.Instance.relatedPlayer];
        foreach (BuyCategory category in buyCategories)
        {
          buyCategory = DatabaseContent.BuyCategories[(int) category];
          // Categories with no entries and no subcategories are skipped. The omnipotent category
          // is only offered to an omnipotent local player.
          if (buyCategory.SubTypes.Count == 0 && buyCategory.SubCategories.Length == 0)
            continue;
          if ( category == BuyCategory.Omnipotent && !local.IsOmnipotent )
            continue;
          // If the team holds any of the listed fabricators, the bonus-type and core turret
          // controller conditions below are bypassed.
          bool fabOverride = false;
          if ( buyCategory.AlsoShowsIfAnyOfTheseFabsHacked != null )
          {
            for ( int index = 0; index < buyCategory.AlsoShowsIfAnyOfTheseFabsHacked.Count; ++index )
            {
              if ( ForegroundUnitType.GetDoesPlayerTeamHaveAnyOfThisFabricator( local.Number, buyCategory.AlsoShowsIfAnyOfTheseFabsHacked[index] ) )
              {
                fabOverride = true;
                break;
              }
            }
          }
          if (!fabOverride)
          {
            if (buyCategory.OnlyShowsIfThisBonusTypeIsUnlocked != ShipType.None && !local.GetCanUseBonusType(buyCategory.OnlyShowsIfThisBonusTypeIsUnlocked))
              continue;
            // Requires some player on the local player's team to own a fabricator whose loaded
            // description type is CoreNeedlerTurretController.
            if (buyCategory.OnlyShowsIfAnyCoreTurretControllerHeldByTeam)
            {
              bool isTrue = false;
              int playerIndex;
              Player player;
              ForegroundObject controller;
              for (playerIndex = 0; playerIndex < Game.Instance.players.Length; ++playerIndex)
              {
                if (!Player.AreSameTeam(Game.Instance.relatedPlayer, playerIndex))
                  continue;
                player = Game.Instance.players[playerIndex];
                foreach (ForegroundObject fgObject in player.Fabricators)
                {
                  controller = fgObject;
                  if (controller.UnitData.Immutable.LoadedDescriptionType != ForegroundObjectType.CoreNeedlerTurretController)
                    continue;
                  isTrue = true;
                  break;
                }
              }
              if ( !isTrue )
                continue;
            }
          }
          // Tag must be in place before Type. The Type assignment lays out the shop when this tab
          // is the remembered one, and MaxShopY is read right after it.
          gButton = Game.Instance.ButtonRows[1][buttonIndex];
          gButton.Tag = buyCategory;
          gButton.SecondaryTag = null;
          gButton.ParentButton = this;
          if ( category == BuyCategory.Omnipotent )
            gButton.Type = GameButtonType.BuyTypeOmni;
          else
            gButton.Type = GameButtonType.BuyTypeCategory;
          if ( gButton.IsHighlighted )
            queueRow = gButton.MaxShopY;
          ++buttonIndex;
          // An overflow tab is added right after its category when that category's flat list needs
          // more than one 20-column page.
          if ( buyCategory.OverflowCategory != BuyCategory.None )
          {
            if ( gButton.GetNumberOfPagesInThisButtonBuyMenu() > 1)
            {
              Buy overflowBuy = DatabaseContent.BuyCategories[ (int)buyCategory.OverflowCategory ];
              gButton = Game.Instance.ButtonRows[1][buttonIndex];
              gButton.Tag = overflowBuy;
              gButton.SecondaryTag = null;
              gButton.ParentButton = this;
              gButton.Type = GameButtonType.BuyTypeCategory;
              if ( gButton.IsHighlighted )
                queueRow = gButton.MaxShopY;
              ++buttonIndex;
            }
          }
        }
        // The queue row sits one below the shop. Example: with no highlighted tab, queueRow stays
        // 2 and the queue goes to row 3; if the shop reached row 4, the queue goes to row 5.
        ++queueRow;
        ForegroundObject firstSelected = Game.Instance.selectedObjs[0];
        GameButton[] buttonRow = Game.Instance.ButtonRows[queueRow];
        if (firstSelected.UnitData.Immutable.HasBuildQueue)
        {
          buttonIndex = 0;
          // The loop toggle is left out for a hero ship when the modular design button replaces
          // the build menu and this button is highlighted. The play/pause button then takes column
          // 0.
          if ( firstSelected.UnitData.Immutable.IsHeroShip && !Game.Instance.GameSettings.ShowBuildMenuForModularShipsInsteadOfShipDesignButton
                && this.IsHighlighted )
          {
            
          }
          else
          {
            gButton = buttonRow[buttonIndex];
            gButton.Tag = firstSelected;
            gButton.SecondaryTag = null;
            gButton.Type = GameButtonType.BuyQueueType;
            gButton.IsEnabled = true;
            ++buttonIndex;
          }
          gButton = buttonRow[buttonIndex];
          gButton.Tag = firstSelected;
          gButton.SecondaryTag = null;
          gButton.Type = GameButtonType.BuyQueuePlayPause;
          gButton.IsEnabled = true;
          // Queue items are listed only when one object is selected or all selected objects have
          // identical queues. Otherwise a Reset button follows, then one ConstructorQueue cell per
          // selected object.
          bool isVisible = Game.Instance.selectedObjs.Count == 1;
          if (!isVisible)
          {
            isVisible = true;
            foreach (ForegroundObject foreground in Game.Instance.selectedObjs)
            {
              if (foreground == firstSelected)
                continue;
              else if ( !firstSelected.AreBuyQueuesIdentical( foreground.BuyQueue ) )
              {
                isVisible = false;
                break;
              }
            }
          }
          if (isVisible)
          {
            if (firstSelected.BuyQueue != null)
            {
              // Items follow the play/pause button and stop at the end of the row. A TemplateIndex
              // other than -1 is copied into SecondaryTag so the cell knows its template.
              foreach (BuyQueueItem queueItem in firstSelected.BuyQueue)
              {
                ++buttonIndex;
                if (buttonIndex >= buttonRow.Length)
                  break;
                gButton = buttonRow[buttonIndex];
                gButton.Tag = queueItem;
                gButton.SecondaryTag = null;
                if (queueItem.TemplateIndex != -1)
                  gButton.SecondaryTag = queueItem.TemplateIndex;
                gButton.Type = GameButtonType.BuyQueueItemDisplay;
                gButton.IsEnabled = true;
              }
            }
          }
          else
          {
            ++buttonIndex;
            gButton = buttonRow[buttonIndex];
            gButton.Type = GameButtonType.BuyQueueReset;
            gButton.IsEnabled = true;
            foreach (ForegroundObject fgObject2 in Game.Instance.selectedObjs)
            {
              ++buttonIndex;
              if (buttonIndex >= buttonRow.Length)
                break;
              gButton = buttonRow[buttonIndex];
              gButton.Tag = fgObject2;
              gButton.SecondaryTag = null;
              gButton.Type = GameButtonType.ConstructorQueue;
              gButton.IsEnabled = true;
            }
          }
        }
        break;
      // Units built by direct placement, or any unit for an omnipotent player, are placed on the
      // map. Otherwise the click changes the build queues of the selected builders.
      case GameButtonType.BuyType:
        if (this.Tag == null || !(this.Tag is ForegroundUnitType))
          return;
        ForegroundUnitType shopUnitType = (ForegroundUnitType)this.Tag;
        int SecondaryTagAsInt = -1;
        if (this.SecondaryTag != null && this.SecondaryTag is int)
          SecondaryTagAsInt = (int)this.SecondaryTag;
        if (shopUnitType.Immutable.BuiltViaDirectPlacement || Game.Instance.players[Game.Instance.relatedPlayer].IsOmnipotent)
        {
          if (!IsLeftClick)
            return;
          // Auto-place applies when the key is held, the unit allows it and a planet is shown.
          // Metal harvesters get one PlaceNewShip request per energy capsule and exo shields one
          // per harvester, each at that object's center. Any other type with auto-place allowed
          // gets no request.
          if (shopUnitType.Immutable.CanAutoPlaceAtPlanet && Game.Instance.ActiveKeyBinds[(int)KeyBind.AutoPlaceAtPlanet] && Game.Instance.LocalCurrentPlanetNonSim != null)
          {
            List<ForegroundObject> fieldListToUse = null;
            List<OtherObject> fieldToUseAsOtherObjects = null;
            ForegroundObjectType foType = shopUnitType.Immutable.Type;
            switch (foType)
            {
              case ForegroundObjectType.MetalHarvester:
              case ForegroundObjectType.MetalHarvesterII:
              case ForegroundObjectType.MetalHarvesterIII:
                fieldToUseAsOtherObjects = Game.Instance.LocalCurrentPlanetNonSim.FgEnergyCapsules;
                break;
              case ForegroundObjectType.HarvesterExoShield:
                fieldListToUse = Game.Instance.LocalCurrentPlanetNonSim.FgHarvesters;
                break;
            }
            if (fieldListToUse != null)
            {
              foreach (ForegroundObject obj2 in fieldListToUse)
              {
                GameCommand c = GameCommand.Create(GameCommandType.PlaceNewShip, false);
                c.Fill(new object[] {
                                             -1, (Game.Instance.selectedObjs.Count <= 0 ? -1 : Game.Instance.selectedObjs[0].FGObjectNumber), (int) shopUnitType.Immutable.Type, Game.Instance.relatedPlayer, Game.Instance.LocalCurrentPlanetNonSim.PlanetNumber, obj2.LocationCenter.X, obj2.LocationCenter.Y, 1, 0
                                             });
                Game.Instance.RequestGameCommand( c );
              }
            }
            if (fieldToUseAsOtherObjects != null)
            {
              foreach (OtherObject obj2 in fieldToUseAsOtherObjects)
              {
                GameCommand c = GameCommand.Create(GameCommandType.PlaceNewShip, false);
                c.Fill(new object[] {
                                             -1, (Game.Instance.selectedObjs.Count <= 0 ? -1 : Game.Instance.selectedObjs[0].FGObjectNumber), (int) shopUnitType.Immutable.Type, Game.Instance.relatedPlayer, Game.Instance.LocalCurrentPlanetNonSim.PlanetNumber, obj2.LocationCenter.X, obj2.LocationCenter.Y, 1, 0
                                             });
                Game.Instance.RequestGameCommand( c );
              }
            }
          }
          else
          {
            Game.Instance.BeginPlacementOfSelfBuildingUnit(shopUnitType);
          }
        }
        else
        {
          // Step size is 5 if its key is held, otherwise 10 if that key is held, otherwise 1; with
          // both keys held it is 5. A right click makes the step negative.
          int queueAdjustment = Game.Instance.ActiveKeyBinds[(int)KeyBind.MetaIncreasedEffectBy5] ? 5 : (Game.Instance.ActiveKeyBinds[(int)KeyBind.MetaIncreasedEffectBy10] ? 10 : 1);
          if (!IsLeftClick)
            queueAdjustment *= -1;
          bool canBuild = false;
          // Each selected builder with a build queue gets its own AdjustBuyQueue request. It
          // qualifies only if its player has the tech for this unit and template, and one of its
          // buy categories, or one already cached in SubCategoryBuys, lists the unit.
          foreach (ForegroundObject builder in Game.Instance.selectedObjs)
          {
            if (builder.UnitData.Immutable.BuyCategories == null || !builder.UnitData.Immutable.HasBuildQueue)
              continue;
            canBuild = false;
            if (!builder.UnitData.Player.GetHasTechForShipDesign(shopUnitType, SecondaryTagAsInt))
              continue;
            Buy buy;
            foreach (BuyCategory category in builder.UnitData.Immutable.BuyCategories)
            {
              buy = DatabaseContent.BuyCategories[(int) category];
              if (buy.SubTypes.Contains(shopUnitType.Immutable.Type))
              {
                canBuild = true;
                break;
              }
              if (buy.SubCategoryBuys != null)
              {
                foreach (Buy subCategory in buy.SubCategoryBuys)
                {
                  if (subCategory.SubTypes.Contains(shopUnitType.Immutable.Type))
                  {
                    canBuild = true;
                    break;
                  }
                }
                if (canBuild)
                  break;
              }
            }
            if (!canBuild)
              continue;
            GameCommand c = GameCommand.Create(GameCommandType.AdjustBuyQueue, false);
            // Payload: builder number, unit type, count change, queue move (0 here), template
            // index, 0.
            c.Fill(new object[] {
                                 builder.FGObjectNumber, (int) shopUnitType.Immutable.Type, queueAdjustment, 0,
                                 SecondaryTagAsInt, 0
                                 });
            Game.Instance.RequestGameCommand(c);
          }
        }
        break;
      case GameButtonType.BuyTypeCategory:
        if (!IsLeftClick)
          return;
        if (this.Tag == null || !(this.Tag is Buy))
          return;
        Buy buyCat = (Buy)this.Tag;
        // A click on the already highlighted hero module tab opens the ship design screen. Any
        // other click only remembers the tab for its group and marks the selection as changed.
        if ( buyCat.Group == "Hero" && buyCat.Type.ToString().Contains( "Modules" )
          && !Game.Instance.GameSettings.ShowBuildMenuForModularShipsInsteadOfShipDesignButton && this.IsHighlighted )
        {
          Game.Instance.TryToOpenShipDesignForSelection();
        }
        else
        {
          Game.Instance.LastBuyGroupCategories[buyCat.Group] = buyCat.Type;
          Game.Instance.SelectedChangedNonSim = true;
          Game.IsThereAnyReasonToDrawAFrameRightNow = true;
        }
        break;
      case GameButtonType.BuyTypeOmni:
        if (!IsLeftClick)
          return;
        if (this.Tag == null || !(this.Tag is Buy))
          return;
        Buy buyCat2 = (Buy)this.Tag;
        Game.Instance.LastBuyGroupCategories[buyCat2.Group] = buyCat2.Type;
        Game.Instance.SelectedChangedNonSim = true;
        Game.IsThereAnyReasonToDrawAFrameRightNow = true;
        break;
      // Every selected object is set to the opposite of the tagged object's looping state, so a
      // mixed selection ends up uniform.
      case GameButtonType.BuyQueueType:
        if (!IsLeftClick)
          return;
        if (this.Tag == null || !(this.Tag is ForegroundObject))
          return;
        ForegroundObject fg2 = (ForegroundObject)this.Tag;
        foreach (ForegroundObject fgObject in Game.Instance.selectedObjs)
        {
          GameCommand c = GameCommand.Create(GameCommandType.SetBuyQueueLooping, false);
          c.Fill(new object[] {
                                       fgObject.FGObjectNumber, fg2.IsBuyQueueLooping ? 0 : 1
                               });
          Game.Instance.RequestGameCommand( c );
        }
        break;
      // Sets every selected object's queue to the opposite of the tagged object's enabled state.
      // ProductionPlayPause below does the same but skips objects that cannot pause.
      case GameButtonType.BuyQueuePlayPause:
        if (!IsLeftClick)
          return;
        if (this.Tag == null || !(this.Tag is ForegroundObject))
          return;
        ForegroundObject fg3 = (ForegroundObject)this.Tag;
        foreach (ForegroundObject fgObject in Game.Instance.selectedObjs)
        {
          GameCommand c = GameCommand.Create(GameCommandType.SetBuyQueueEnabled, false);
          c.Fill(new object[] {
                                       fgObject.FGObjectNumber, fg3.IsBuyQueueEnabled ? 0 : 1
                               });
          Game.Instance.RequestGameCommand( c );
        }
        break;
      case GameButtonType.ProductionPlayPause:
        if ( !IsLeftClick )
          return;
        if ( this.Tag == null || !( this.Tag is ForegroundObject ) )
          return;
        ForegroundObject fgp = (ForegroundObject)this.Tag;
        foreach ( ForegroundObject fgObject in Game.Instance.selectedObjs )
        {
          if ( !fgObject.GetEffectiveCanPause() )
            continue;
          GameCommand c = GameCommand.Create( GameCommandType.SetBuyQueueEnabled, false );
          c.Fill( new object[] {
                                         fgObject.FGObjectNumber, fgp.IsBuyQueueEnabled ? 0 : 1
                                 } );
          Game.Instance.RequestGameCommand( c );
        }
        break;
      // Clears the queue of every selected object that is not self-building.
      case GameButtonType.BuyQueueReset:
        if (!IsLeftClick)
          return;
        foreach (ForegroundObject fgObject in Game.Instance.selectedObjs)
        {
          if (!fgObject.IsSelfBuilding)
          {
            GameCommand c = GameCommand.Create(GameCommandType.ClearBuyQueue, false);
            c.Fill(new object[] {
                                         fgObject.FGObjectNumber
                                 });
            Game.Instance.RequestGameCommand(c);
          }
        }
        break;
      // Right clicks count here. With the move key held, a left click sends queue move 1 and a
      // right click -1, with no count change. Otherwise the count changes by 1, 5 or 10, negative
      // on a right click. Only builders whose buy categories list the type get a request.
      case GameButtonType.BuyQueueItemDisplay:
        if (this.Tag == null || !(this.Tag is BuyQueueItem))
          return;
        BuyQueueItem buyQueueItem = (BuyQueueItem)this.Tag;
        ForegroundObjectType type = buyQueueItem.TypeToBuild;
        int SecondaryTagAsInt2 = -1;
        if ( this.SecondaryTag != null && this.SecondaryTag is int )
          SecondaryTagAsInt2 = (int)this.SecondaryTag;
        foreach (ForegroundObject fgObject in Game.Instance.selectedObjs)
        {
          if (fgObject.UnitData.Immutable.BuyCategories == null || !fgObject.UnitData.Immutable.HasBuildQueue)
            continue;
          Buy buy;
          bool fallsWithinBuyCategoryRange = false;
          foreach (BuyCategory categoryType in fgObject.UnitData.Immutable.BuyCategories)
          {
            buy = DatabaseContent.BuyCategories[ (int) categoryType ];
            if (buy.SubTypes.Contains(type))
            {
              fallsWithinBuyCategoryRange = true;
              break;
            }
            if (buy.SubCategoryBuys != null)
            {
              foreach (Buy subBuy in buy.SubCategoryBuys)
              {
                if (subBuy.SubTypes.Contains(type))
                {
                  fallsWithinBuyCategoryRange = true;
                  break;
                }
              }
              if (fallsWithinBuyCategoryRange)
                break;
            }
          }
          if (!fallsWithinBuyCategoryRange)
            continue;
          if (Game.Instance.ActiveKeyBinds[ (int)KeyBind.MoveInQueueOrSetPriority ])
          {
            GameCommand gCommand = GameCommand.Create(GameCommandType.AdjustBuyQueue, false);
            gCommand.Fill(new object[] {
                          fgObject.FGObjectNumber, (int) type, 0, IsLeftClick ? 1 : -1,
                          SecondaryTagAsInt2, 0
                          });
            Game.Instance.RequestGameCommand(gCommand);
          }
          else
          {
            int indexIncrement = Game.Instance.ActiveKeyBinds[(int)KeyBind.MetaIncreasedEffectBy5] ? 5 : (Game.Instance.ActiveKeyBinds[(int)KeyBind.MetaIncreasedEffectBy10] ? 10 : 1);
            if (!IsLeftClick)
              indexIncrement *= -1;
            GameCommand gCommand = GameCommand.Create(GameCommandType.AdjustBuyQueue, false);
            gCommand.Fill(new object[] {
                          fgObject.FGObjectNumber, (int) type, indexIncrement, 0,
                          SecondaryTagAsInt2, 0
                          });
            Game.Instance.RequestGameCommand(gCommand);
          }
        }
        break;
      case GameButtonType.TechType:
        if (!IsLeftClick)
          return;
        if (this.Tag == null || !(this.Tag is TechType))
          return;
        // Asks for the tagged tech to be researched for the local player.
        GameCommand gCommand1 = GameCommand.Create(GameCommandType.ResearchTech, false);
        gCommand1.Fill(new object[] {
                       (int) this.Tag, Game.Instance.relatedPlayer
                       });
        Game.Instance.RequestGameCommand(gCommand1);
        break;
      // Remembers the tab for its group, only for groups Amendment through Tier3, then marks the
      // selection as changed so the tech menu is laid out again.
      case GameButtonType.TechTypeCategory:
        if (!IsLeftClick)
          return;
        if (this.Tag == null || !(this.Tag is TechType))
          return;
        Tech tech = DatabaseContent.TechPrototypes[(int)this.Tag];
        if (tech.Group >= TechGroup.Amendment && tech.Group <= TechGroup.Tier3)
          Game.Instance.LastTechGroupCategories[(int)tech.Group] = tech.Type;
        Game.Instance.SelectedChangedNonSim = true;
        Game.IsThereAnyReasonToDrawAFrameRightNow = true;
        break;
      // Opens a popup with one line per player who may receive ships: teammates only, unless the
      // local player is omnipotent. Each line shows how many selected ships could go to that
      // player, out of those not already theirs.
      case GameButtonType.Give:
        if (!IsLeftClick)
          return;
        Game.Instance.PopupListbox.StartAddingItems( Language.GiveShipsA, false, (IGameButton)this );
        int window = 0;
        int giftableCount = 0;
        Dictionary<ForegroundObjectType, int> alreadyGivenStack = new Dictionary<ForegroundObjectType, int>();
        foreach (Player giveablePlayer in Game.Instance.players)
        {
          if ( !giveablePlayer.GetMayBeGivenResourcesOrShips() )
            continue;
          if (!Player.AreSameTeam(giveablePlayer.Number, Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor))
            && !Game.Instance.GetLocalPlayer(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor).IsOmnipotent)
            continue;
          giftableCount = 0;
          window = 0;
          alreadyGivenStack.Clear();
          foreach (ForegroundObject selectedShip in Game.Instance.selectedObjs)
          {
            if (selectedShip.UnitData.PlayerNumber == giveablePlayer.Number)
              continue;
            ++window;
            // An omnipotent recipient skips the tech, bonus-type, CanGive and ship-cap checks, so
            // every counted ship is giftable to it.
            if ( !giveablePlayer.IsOmnipotent )
            {
              if (!giveablePlayer.GetHasTechForShip(selectedShip))
                continue;
              if (DatabaseContent.BonusShipTypeDictionary[(int)selectedShip.UnitData.Immutable.ShipType] && !giveablePlayer.GetCanUseBonusType(selectedShip.UnitData.Immutable.ShipType) && !selectedShip.UnitData.Immutable.IsMercenaryShip)
                continue;
              if (!selectedShip.UnitData.Immutable.CanGive)
                continue;
              // alreadyGivenStack tracks the remaining cap per unit type while ships are counted.
              // The first ship of a type stores the recipient's remaining cap minus 1, and each
              // further ship subtracts 1; a negative value means no room. Example: a cap of 2 with
              // three ships gives 1, 0, −1, so two are giftable.
              if (alreadyGivenStack.ContainsKey(selectedShip.UnitData.Immutable.Type))
                --alreadyGivenStack[selectedShip.UnitData.Immutable.Type];
              else
                alreadyGivenStack[selectedShip.UnitData.Immutable.Type] = giveablePlayer.UnitTypes[(int)selectedShip.UnitData.Immutable.Type].GetShipCapRemaining(selectedShip.CurrentPlanet) - 1;
              if (alreadyGivenStack[selectedShip.UnitData.Immutable.Type] < 0)
                continue;
            }
            ++giftableCount;
          }
          Game.Instance.PopupListbox.AddItem( new GameListboxItem( ListboxItemType.GiftShips, giveablePlayer, giveablePlayer.Name + (window <= 0 ? "" : " (" + Language.Current.GetValue("CanGift") + giftableCount + " / " + window + ")") ) );
        }
        // The popup is anchored 8 pixels above this button's window, or 8 above the viewport's
        // base height when no window matches.
        GameButtonWindow gameButtonWindow = this.GetGameButtonWindow();
        ZenmevelPoint point;
        if (gameButtonWindow != null)
          point = ZenmevelPoint.Create( Mathf.RoundToInt( gameButtonWindow.Bounds.x ), Mathf.RoundToInt( gameButtonWindow.Bounds.y ) - 8 );
        else
          point = ZenmevelPoint.Create( 0, Game.Instance.ViewportBaseHeight - 8 );
        Game.Instance.PopupListbox.EndAddingItems( point, true );
        break;
      // Left clicks and replayed clicks unload every selected transport that carries something. A
      // player's right click opens the unload context menu instead.
      case GameButtonType.Unload:
        if (IsLeftClick || !IsPlayerClick)
        {
          GameCommand c;

          foreach (ForegroundObject fgObject in Game.Instance.selectedObjs)
          {
            if (fgObject.TransportObjects != null && fgObject.TransportObjects.Count > 0)
            {
              c = GameCommand.Create(GameCommandType.UnloadTransport, false);
              c.Fill(new object[] {
            fgObject.FGObjectNumber
            });
              Game.Instance.RequestGameCommand(c);
            }
          }
        }
        else
          ContextMenuWindow.Instance.Show( 5, GameButtonWindow.GetTopYOfGlobalGameButtonWindow(), (ContextMenuItemSet)SpecialUnloadContextMenuItemSet.Instance, true);
        break;
      case GameButtonType.OpenStatsWindow:
        InGameStatsWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        break;
      case GameButtonType.OpenPerPlayerControlsWindow:
        PerPlayerControlsWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        break;
      case GameButtonType.SwitchBetweenGalaxyAndPlanetView:
        // In planet view, without a forced minimap, the map context menu is shown unless it is
        // already open. Otherwise the view returns from galaxy to planet if needed, and the forced
        // minimap flag is cleared.
        if ( !Game.Instance.ShowGalaxyView && !MapButtonContextMenuItemSet.Instance.ForcingMinimapOpen )
        {
          //if it's already open, we don't want to mess with it
          if ( !ContextMenuWindow.Instance.ShouldBeDrawnNextGUIFrame
            || ContextMenuWindow.Instance.Menu != MapButtonContextMenuItemSet.Instance
             )
          {
            ContextMenuWindow.Instance.Show(5, GameButtonWindow.GetTopYOfGlobalGameButtonWindow(), (ContextMenuItemSet)MapButtonContextMenuItemSet.Instance, true);
          }
        }
        else
        {
          if ( Game.Instance.ShowGalaxyView )
            Game.Instance.SwitchBetweenPlanetAndGalaxyView();
          MapButtonContextMenuItemSet.Instance.ForcingMinimapOpen = false;
        }
        break;
      // Each ship-group button opens the same grouped list for its own list of the local player's
      // ships. Only the low-power button passes true, which changes how the list counts and
      // filters.
      case GameButtonType.ShipColony:
        this.PopulateListboxForParentShipList( Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).ColonyShips, Language.ShipColony, false );
        break;
      case GameButtonType.ShipCommand:
        this.PopulateListboxForParentShipList( Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).CommandStations, Language.ShipCommand, false );
        break;
      case GameButtonType.ShipEngineer:
        this.PopulateListboxForParentShipList( Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).Engineers, Language.ShipEngineer, false );
        break;
      case GameButtonType.ShipMobileBuilder:
        this.PopulateListboxForParentShipList( Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).MobileBuilders, Language.ShipMobileBuilder, false );
        break;
      case GameButtonType.ShipScience:
        this.PopulateListboxForParentShipList( Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).ScienceLabs, Language.ShipScience, false );
        break;
      case GameButtonType.ShipSpaceDock:
        this.PopulateListboxForParentShipList( Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).SpaceDocks, Language.ShipSpaceDock, false );
        break;
      case GameButtonType.Reactors:
        this.PopulateListboxForParentShipList( Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).HumanReactors, Language.Reactors, false );
        break;
      case GameButtonType.LowPower:
        this.PopulateListboxForParentShipList( Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).HumanLowPower, Language.LowPower, true );
        break;
      // A left click selects only the tagged constructor, deselecting the rest of the selection. A
      // right click removes just the tagged one.
      case GameButtonType.ConstructorQueue:
        if (this.Tag == null || !(this.Tag is ForegroundObject))
          return;
        ForegroundObject fg4 = (ForegroundObject)this.Tag;
        if (IsLeftClick)
        {
          foreach (ForegroundObject fg5 in Game.Instance.selectedObjs)
            fg5.IsSelectedNonSim = false;
          fg4.IsSelectedNonSim = true;
        }
        else
          fg4.IsSelectedNonSim = false;
        break;
      case GameButtonType.ShipScouts:
        this.PopulateListboxForParentShipList( Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).ScoutsAndMissiles, Language.ShipScouts, false );
        break;
    }
    // Plays the type's click sound, unless a branch above returned early.
    if (!(this.ClickSound != ""))
      return;
    Game.Instance.PlaySound(this.ClickSound, SoundType.Interface);
  }

  /// <summary>
  /// Opens the top-level popup for a group of ships, or closes it if the popup with this title is
  /// already showing. Lines are: All, one line per unit type with its count, then for ordinary
  /// lists a low-power line and a non-low-power line. Each line's delegate clears the popup and
  /// opens the matching filtered ship list.
  /// </summary>
  private void PopulateListboxForParentShipList(List<ForegroundObject> Ships, string Title, bool IsForLowPowerList)
  {
    if (Game.Instance.PopupListbox.IsVisible && Game.Instance.PopupListbox.Title == Title)
    {
      Game.Instance.PopupListbox.ClearItems();
    }
    else
    {
      int numAll = 0;
      int NumLowPower = 0;
      int numNonLowPower = 0;
      GameButton.PopulateListboxForParentShipList_UnitTypeCounts.Clear();
      GameButton.PopulateListboxForParentShipList_UnitTypes.Clear();
      foreach (ForegroundObject Ship in Ships)
      {
        // Only living ships on a planet, or carried by something on a planet, are counted.
        if ( (!(Ship.CurrentPlanet != null) && !(Ship.TransportingObject != null && Ship.TransportingObject.CurrentPlanet != null))
          || Ship.Health <= 0 )
          continue;
        ++numAll;
        // IsBuyQueueEnabled marks a ship as not in low power. Low-power ships join the per-type
        // counts only when building the low-power list.
        if ( Ship.IsBuyQueueEnabled )
        {
          ++numNonLowPower;
          if ( !GameButton.PopulateListboxForParentShipList_UnitTypeCounts.ContainsKey( Ship.UnitData ) )
          {
            GameButton.PopulateListboxForParentShipList_UnitTypeCounts.Add( Ship.UnitData, 1 );
            GameButton.PopulateListboxForParentShipList_UnitTypes.Add( Ship.UnitData );
          }
          else
            ++GameButton.PopulateListboxForParentShipList_UnitTypeCounts[ Ship.UnitData ];
        }
        else
        {
          ++NumLowPower;
          if (IsForLowPowerList)
            if (!GameButton.PopulateListboxForParentShipList_UnitTypeCounts.ContainsKey(Ship.UnitData))
            {
              GameButton.PopulateListboxForParentShipList_UnitTypeCounts.Add(Ship.UnitData, 1);
              GameButton.PopulateListboxForParentShipList_UnitTypes.Add(Ship.UnitData);
            }
            else
              ++GameButton.PopulateListboxForParentShipList_UnitTypeCounts[Ship.UnitData];
        }
      }

      // Type lines are ordered by ShipType, then ship level, then short name.
      GameButton.PopulateListboxForParentShipList_UnitTypes.Sort(delegate ( ForegroundUnitType LeftItem, ForegroundUnitType RightItem )
      {
        if (LeftItem.Immutable.ShipType != RightItem.Immutable.ShipType)
          return LeftItem.Immutable.ShipType.CompareTo(RightItem.Immutable.ShipType);
        else
        if (LeftItem.Immutable.ShipLevel != RightItem.Immutable.ShipLevel)
          return LeftItem.Immutable.ShipLevel.CompareTo(RightItem.Immutable.ShipLevel);
        else
          return LeftItem.Immutable.ShortName.CompareTo(RightItem.Immutable.ShortName);
      } );

      Game.Instance.PopupListbox.StartAddingItems( Title, (IGameButton)this );

      string text = Language.BAll + " (" + numAll + ")";
      Game.Instance.PopupListbox.AddItem( new GameListboxItem( ListboxItemType.ExecuteDelegate, new ZenmevelProcedureDelegate( delegate
      {
        Game.Instance.PopupListbox.ClearItems();
        this.PopulateListboxForShipList( Ships, Title, null, true, true ); //all
      } ), text ) );

      foreach ( ForegroundUnitType unitType in GameButton.PopulateListboxForParentShipList_UnitTypes )
      {
        // Each delegate gets its own copy of the unit type. For the low-power list a type line
        // shows only low-power ships of that type; for other lists it shows only the powered ones,
        // matching the counts.
        ForegroundUnitType unitTypeForDelegate = unitType;
        text = unitType.Immutable.ShortName + " (" + GameButton.PopulateListboxForParentShipList_UnitTypeCounts[ unitType ] + ")";
        Game.Instance.PopupListbox.AddItem( new GameListboxItem( ListboxItemType.ExecuteDelegate, new ZenmevelProcedureDelegate( delegate
        {
          Game.Instance.PopupListbox.ClearItems();
          this.PopulateListboxForShipList( Ships, Title, unitTypeForDelegate, IsForLowPowerList, !IsForLowPowerList ); //specific type
        } ), text ) );
      }

      if ( !IsForLowPowerList )
      {
        text = Language.ParentShipListLowPower + " (" + NumLowPower + ")";
        Game.Instance.PopupListbox.AddItem( new GameListboxItem( ListboxItemType.ExecuteDelegate, new ZenmevelProcedureDelegate( delegate
        {
          Game.Instance.PopupListbox.ClearItems();
          this.PopulateListboxForShipList( Ships, Title, null, true, false ); //only low power
        } ), text ) );

        text = Language.ParentShipListNonLowPower + " (" + numNonLowPower + ")";
        Game.Instance.PopupListbox.AddItem( new GameListboxItem( ListboxItemType.ExecuteDelegate, new ZenmevelProcedureDelegate( delegate
        {
          Game.Instance.PopupListbox.ClearItems();
          this.PopulateListboxForShipList( Ships, Title, null, false, true ); //only non low power
        } ), text ) );
      }

      GameButtonWindow gameButtonWindow = this.GetGameButtonWindow();
      ZenmevelPoint point;
      if (gameButtonWindow != null)
        point = ZenmevelPoint.Create( Mathf.RoundToInt( gameButtonWindow.Bounds.x ), Mathf.RoundToInt( gameButtonWindow.Bounds.y ) - 8 );
      else
        point = ZenmevelPoint.Create( 0, Game.Instance.ViewportBaseHeight - 8 );
      Game.Instance.PopupListbox.EndAddingItems( point, true );
    }
  }

  /// <summary>
  /// Fills the popup with one numbered line per matching ship and anchors it like the other popups.
  /// A call while the popup with this title is showing only clears it. UnitType null means any
  /// type, and the two flags choose which power states pass.
  /// </summary>
  private void PopulateListboxForShipList(List<ForegroundObject> Ships, string Title, ForegroundUnitType UnitType, bool AllowLowPower, bool AllowNonLowPower )
  {
    //allow a second click to close it
    if ( Game.Instance.PopupListbox.IsVisible && Game.Instance.PopupListbox.Title == Title )
    {
      Game.Instance.PopupListbox.ClearItems();
      return;
    }

    int shipNumber = 1;
    Game.Instance.PopupListbox.StartAddingItems( Title, (IGameButton)this );
    string addendumString = "";
    foreach ( ForegroundObject Ship in Ships )
    {
      if ( (!( Ship.CurrentPlanet != null ) && !( Ship.TransportingObject != null && Ship.TransportingObject.CurrentPlanet != null ) )
        || Ship.Health <= 0 )
        continue;
      if ( UnitType != null && !(Ship.UnitData == UnitType))
        continue;
      if ( !AllowLowPower && !Ship.IsBuyQueueEnabled )
        continue;
      if ( !AllowNonLowPower && Ship.IsBuyQueueEnabled )
        continue;
      // Line format: "#" and a running number, the planet name (the carrier's planet for a
      // transported ship), the type name, and the addendum after " - " when one exists.
      addendumString = this.GetShipAddendumString( Ship );
      Game.Instance.PopupListbox.AddItem( new GameListboxItem( ListboxItemType.GotoShip, Ship, this, "#" + shipNumber + ":     " 
          + ( Ship.CurrentPlanet == null ? ( Ship.TransportingObject != null && Ship.TransportingObject.CurrentPlanet != null ? Ship.TransportingObject.CurrentPlanet.Name : "" ) : Ship.CurrentPlanet.Name )
          + "    " + Ship.UnitData.Immutable.TypeName + (addendumString != "" ? " - " + addendumString : "") ) );
      ++shipNumber;
    }
    GameButtonWindow gameButtonWindow = this.GetGameButtonWindow();
    ZenmevelPoint point;
    if ( gameButtonWindow != null )
      point = ZenmevelPoint.Create( Mathf.RoundToInt( gameButtonWindow.Bounds.x ), Mathf.RoundToInt( gameButtonWindow.Bounds.y ) - 8 );
    else
      point = ZenmevelPoint.Create( 0, Game.Instance.ViewportBaseHeight - 8 );
    Game.Instance.PopupListbox.EndAddingItems( point, true );
  }

  /// <summary>
  /// Builds the status suffix for a ship-list line. Self-building and transported ships return a
  /// fixed text at once. Otherwise a type-specific text is set first, and later checks may replace
  /// it: command station health, scout orders, build queue state, and finally paused or
  /// poor-efficiency status, which overrides everything.
  /// </summary>
  private string GetShipAddendumString( ForegroundObject obj )
  {
    string text = "";
    if ( obj.IsSelfBuilding )
      return Language.IsSelfBuilding;
    else if ( obj.TransportingObject != null )
      return Language.ShipTransported;
    else
    {
      switch ( obj.UnitData.Immutable.Type )
      {
        case ForegroundObjectType.TransportShip:
        case ForegroundObjectType.TransportShipII:
          text = "(" + (obj.TransportObjects == null ? 0 : obj.TransportObjects.Count) + " / " + obj.UnitData.Immutable.TransportCapacity + ")";
          break;
        case ForegroundObjectType.ScienceLab:
        case ForegroundObjectType.AdvancedResearchStation:
        case ForegroundObjectType.ScienceLabII:
        case ForegroundObjectType.SpireArchive:
          if ( obj.CurrentPlanet != null )
          {
            // A lab shows its knowledge status only if it is a knowledge hacker, the planet has no
            // command station, or the station is on the lab's team. It shows "exhausted" once the
            // player's knowledge from this planet reaches the lab's maximum; otherwise it shows
            // that amount, with "0" when nothing has been gathered.
            if ( obj.UnitData.Immutable.HackerType == HackerType.KnowledgeHacker
              || obj.CurrentPlanet.OrbitalCommandStation == null
              || Player.AreSameTeam( obj.UnitData.PlayerNumber, obj.CurrentPlanet.OrbitalCommandStation.UnitData.PlayerNumber ) )
            {
              if ( obj.UnitData.Immutable.BaseKnowledgeProduction > 0
                && !obj.IsSelfBuilding
                && obj.CurrentPlanet != null
                && !( obj.UnitData.Player.KnowledgeFromPlanets[ obj.CurrentPlanet.PlanetNumber ] < obj.GetEffectiveMaxKnowledgeCanGather() ) )
                text = Language.LabExhausted;
              else if ( obj.CurrentPlanet != null )
              {
                string str = "0";
                if ( obj.UnitData.Player.KnowledgeFromPlanets[ obj.CurrentPlanet.PlanetNumber ] > 0 )
                  str = obj.UnitData.Player.KnowledgeFromPlanets[ obj.CurrentPlanet.PlanetNumber ].ToString( "#,##0" );
                text = str;
              }
            }
          }
          break;
        case ForegroundObjectType.EngineerDrone:
        case ForegroundObjectType.EngineerDroneII:
        case ForegroundObjectType.EngineerDroneIII:
        case ForegroundObjectType.ExperimentalEngineer:
          // Engineer state: repairing if its assist target is damaged; speeding a queue if the
          // player set a target that has a build queue; moving if it has a destination; idle
          // otherwise. A free-roaming or attack-move suffix is then added after a slash.
          if ( obj.ObjectToAssist != null )
          {
            if ( obj.ObjectToAssist.Health < obj.ObjectToAssist.UnitData.MaxHealth )
              text = Language.EngRepairing;
            else if ( obj.ObjectToAssistSetByPlayer && obj.ObjectToAssist.UnitData.Immutable.BuyCategories.Length > 0
              && obj.ObjectToAssist.UnitData.Immutable.HasBuildQueue )
              text = Language.EngAccelingQ;
          }
          else if ( !Mat.IsPointEmpty( obj.DestinationPoint ) )
            text = Language.EngMoving;
          else
            text = Language.EngIdle;
          if ( obj.IsFreeRoaming )
          {
            if ( text != "" )
              text += "/";
            text += Language.EngFRD;
          }
          else if ( obj.IsAttackMoving )
          {
            if ( text != "" )
              text += "/";
            text += Language.EngAMove;
          }
          break;
      }
      // Command stations show health as a rounded percentage, for example 750 of 1000 gives "75%",
      // followed by the count of dangerous AI ships on the planet when there are any.
      if ( obj.UnitData.Immutable.ShipType == ShipType.Command_Station
        || obj.UnitData.Immutable.ShipType == ShipType.Command_Station_Core )
      {
        if ( obj.CurrentPlanet != null )
        {
          text = ( (float) obj.Health / (float) obj.UnitData.MaxHealth * 100d ).ToString( "##0" ) + "%";
          long threatCount = obj.CurrentPlanet.GetDangerousAIShipCount( false );
          if ( threatCount > 0 )
            text = text + " **** " + threatCount + Language.Command_Station;
        }
      }
      else if ( obj.UnitData.Immutable.IsScout && obj.UnitData.MoveSpeed > 0 )
      {
        if ( obj.CurrentCommands == null || !( obj.CurrentCommands.Count > 0 ) )
          text = Language.EngIdle;
        else
        {
          UnitCommand uc = obj.CurrentCommands[ obj.CurrentCommands.Count - 1 ];
          if ( uc.Type == UnitCommandType.Wormhole )
          {
            if ( uc.TargetPlanet != null )
              text = Language.ScoutDest + uc.TargetPlanet.Name;
          }
        }
      }
      // For builders, an empty queue or a looping or building state replaces the text. While
      // enabled and gathering metal, the metal rate per second is appended in parentheses.
      if ( obj.UnitData.Immutable.HasBuildQueue && obj.UnitData.Immutable.BuyCategories.Length > 0 )
      {
        if ( obj.BuyQueue == null || obj.BuyQueue.Count == 0 )
          text = Language.BuildQEmpty;
        else if ( obj.BuyQueue != null && obj.BuyQueue.Count > 0 )
        {
          if ( obj.IsBuyQueueEnabled )
          {
            if ( obj.IsBuyQueueLooping )
              text = Language.BuildQLoop;
            else
              text = Language.BuildQBuild;
            if ( obj.PerSecondMetalGathered > Mat.Zero )
            {
              text = text + " (";
              if ( obj.PerSecondMetalGathered > Mat.Zero )
                text = text + "-" + obj.PerSecondMetalGathered.IntValue + Language.PerSecond + " " + Language.Abbrev_metal;
              text += ")";
            }
          }
        }
      }
      // A paused queue always wins. Otherwise, a ship producing some energy but less than its
      // rated production is flagged as poorly efficient.
      if ( !obj.IsBuyQueueEnabled )
        text = Language.PausedShips;
      else if ( obj.LastEnergyProduced > Mat.Zero && obj.UnitData.EnergyProduction > obj.LastEnergyProduced )
        text = Language.PoorEfficiency;
      return text;
    }
  }

  /// <summary>
  /// Adds a tooltip summarising a ship group. It counts ships the same way as
  /// PopulateListboxForParentShipList, then writes one line each for All, every unit type, and, for
  /// ordinary lists, the low-power and powered totals. Lines with zero counts are left out, and an
  /// empty result shows ButtonCountsZero.
  /// </summary>
  private void ShowHoverForShipList(List<ForegroundObject> Ships, string Title, bool IsForLowPowerList)
  {
    int numAll = 0;
    int NumLowPower = 0;
    int numNonLowPower = 0;
    GameButton.PopulateListboxForParentShipList_UnitTypeCounts.Clear();
    GameButton.PopulateListboxForParentShipList_UnitTypes.Clear();
    foreach (ForegroundObject Ship in Ships)
    {
      if ((!(Ship.CurrentPlanet != null) && !(Ship.TransportingObject != null && Ship.TransportingObject.CurrentPlanet != null))
          || Ship.Health <= 0)
        continue;
      ++numAll;
      if (Ship.IsBuyQueueEnabled)
      {
        ++numNonLowPower;
        if (!GameButton.PopulateListboxForParentShipList_UnitTypeCounts.ContainsKey(Ship.UnitData))
        {
          GameButton.PopulateListboxForParentShipList_UnitTypeCounts.Add(Ship.UnitData, 1);
          GameButton.PopulateListboxForParentShipList_UnitTypes.Add(Ship.UnitData);
        }
        else
          ++GameButton.PopulateListboxForParentShipList_UnitTypeCounts[Ship.UnitData];
      }
      else
      {
        ++NumLowPower;
        if (IsForLowPowerList)
          if (!GameButton.PopulateListboxForParentShipList_UnitTypeCounts.ContainsKey(Ship.UnitData))
          {
            GameButton.PopulateListboxForParentShipList_UnitTypeCounts.Add(Ship.UnitData, 1);
            GameButton.PopulateListboxForParentShipList_UnitTypes.Add(Ship.UnitData);
          }
          else
            ++GameButton.PopulateListboxForParentShipList_UnitTypeCounts[Ship.UnitData];
      }
    }

    GameButton.PopulateListboxForParentShipList_UnitTypes.Sort(delegate (ForegroundUnitType LeftItem, ForegroundUnitType RightItem)
    {
      if (LeftItem.Immutable.ShipType != RightItem.Immutable.ShipType)
        return LeftItem.Immutable.ShipType.CompareTo(RightItem.Immutable.ShipType);
      else
      if (LeftItem.Immutable.ShipLevel != RightItem.Immutable.ShipLevel)
        return LeftItem.Immutable.ShipLevel.CompareTo(RightItem.Immutable.ShipLevel);
      else
        return LeftItem.Immutable.ShortName.CompareTo(RightItem.Immutable.ShortName);
    });

    StringBuilder sb = new StringBuilder();
    // Caps the number of type lines. Each type line uses one unit of room and the loop stops at
    // zero, so at most 37 type lines appear, or 39 for the low-power list.
    int room = IsForLowPowerList ? 39 : 37;
    int count = 0;

    if (numAll > 0)
    {
      sb.Append(Language.BAll + " (" + numAll + ")");
      count++;
    }

    foreach (ForegroundUnitType unitType in GameButton.PopulateListboxForParentShipList_UnitTypes)
    {
      if (sb.Length != 0)
        sb.Append("\n");
      sb.Append(unitType.Immutable.ShortName + " (" + GameButton.PopulateListboxForParentShipList_UnitTypeCounts[unitType] + ")");
      count++;
      room--;

      if (room <= 0)
        break;
    }

    if (!IsForLowPowerList)
    {
      if (NumLowPower > 0)
      {
        if (sb.Length != 0)
          sb.Append("\n");
        sb.Append(Language.ParentShipListLowPower + " (" + NumLowPower + ")");
        count++;
      }

      if (numNonLowPower > 0)
      {
        if (sb.Length != 0)
          sb.Append("\n");
        sb.Append(Language.ParentShipListNonLowPower + " (" + numNonLowPower + ")");
        count++;
      }
    }

    if (sb.Length == 0)
      sb.Append(Language.ButtonCountsZero);

    ZenmevelGUIManager.Instance.AddLineToNextTooltip(Title + "\n" + sb.ToString(), TooltipLinePriorityType.Normal);
  }

  /// <summary>
  /// Finds the first open GameButtonWindow whose category matches the one listed for this button's
  /// type in GameButtonTypeData. Returns null when the type has no entry or no window matches;
  /// popups then fall back to the viewport bottom.
  /// </summary>
  public GameButtonWindow GetGameButtonWindow()
  {
    if ( GameButtonTypeData.Dictionary[(int)Type] == null )
      return null;
    GameButtonCategory cat = GameButtonTypeData.Dictionary[ (int)Type ].Category;
    GameButtonWindow result;
    for ( int i = 0; i < GameButtonWindow.Instances.Count; i++ )
    {
      result = GameButtonWindow.Instances[ i ];
      if ( result.GameButtonCategory == cat )
        return result;
    }
    return null;
  }

  /// <summary>
  /// Shows hover help for the button: simple types add a tooltip line, while buy and tech entries
  /// fill the shared detail windows. Nothing happens while a popup is open or no planet is shown.
  /// </summary>
  public void HandleMouseover()
  {
    if (Game.Instance.PopupListbox.IsVisible || Game.Instance.LocalCurrentPlanetNonSim == null)
      return;
    switch (this.type)
    {
      case GameButtonType.BuyType:
        if (this.Tag == null || !(this.Tag is ForegroundUnitType))
          return;
        ForegroundUnitType fgUnitType = (ForegroundUnitType)this.Tag;
        int SecondaryTagAsInt = -1;
        if (this.SecondaryTag != null && this.SecondaryTag is int)
          SecondaryTagAsInt = (int)this.SecondaryTag;
        // The detail window gets the unit, its template index (-1 when none), and the enabled
        // flags of this button so it can show them.
        BuyTypeDetailWindow.Instance.Show(fgUnitType, false);
        BuyTypeDetailWindow.Instance.TemplateIndex = SecondaryTagAsInt;
        BuyTypeDetailWindow.Instance.IsForShipPlacement = false;
        BuyTypeDetailWindow.Instance.ParentButtonIsEnabled = this.IsEnabled;
        BuyTypeDetailWindow.Instance.AreAllButtonsDisabled = this.AreAllDisabled;
        break;
      case GameButtonType.BuyTypeCategory:
        if (this.Tag == null || !(this.Tag is Buy))
          return;
        Buy buyCat = (Buy)this.Tag;
        ZenmevelGUIManager.Instance.AddLineToNextTooltip(buyCat.Name + "\n" + buyCat.Description, TooltipLinePriorityType.Normal);
        break;
      case GameButtonType.BuyQueueType:
        if (this.Tag == null || !(this.Tag is ForegroundObject))
          return;
        ForegroundObject fg = (ForegroundObject)this.Tag;
        ZenmevelGUIManager.Instance.AddLineToNextTooltip(fg.IsBuyQueueLooping ? Language.IsLooping : Language.IsNotLooping, TooltipLinePriorityType.Normal);
        break;
      case GameButtonType.BuyQueuePlayPause:
        if (this.Tag == null || !(this.Tag is ForegroundObject))
          return;
        ForegroundObject fg2 = (ForegroundObject)this.Tag;
        ZenmevelGUIManager.Instance.AddLineToNextTooltip(fg2.IsBuyQueueEnabled ? Language.DockIsNotPaused : Language.DockIsPaused, TooltipLinePriorityType.Normal);
        break;
      case GameButtonType.ProductionPlayPause:
        if ( this.Tag == null || !( this.Tag is ForegroundObject ) )
          return;
        ForegroundObject fg2p = (ForegroundObject)this.Tag;
        ZenmevelGUIManager.Instance.AddLineToNextTooltip( fg2p.IsBuyQueueEnabled ? Language.IsNotLowPower : Language.IsLowPower, TooltipLinePriorityType.Normal );
        break;
      case GameButtonType.BuyQueueReset:
        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.DockClear, TooltipLinePriorityType.Normal);
        break;
      case GameButtonType.BuyQueueItemDisplay:
        if (this.Tag == null || !(this.Tag is BuyQueueItem))
          return;
        BuyQueueItem bqi = (BuyQueueItem)this.Tag;
        // Uses the local player's own copy of the unit type, so the detail window reflects that
        // player's data.
        ForegroundUnitType item = Game.Instance.players[ Game.Instance.relatedPlayer ].UnitTypes[ (int) bqi.TypeToBuild ];
        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.QIncDec + "\n" + Language.QFrontBack, TooltipLinePriorityType.Normal);
        BuyTypeDetailWindow.Instance.Show(item, false);
        BuyTypeDetailWindow.Instance.TemplateIndex = bqi.TemplateIndex;
        BuyTypeDetailWindow.Instance.IsForShipPlacement = false;
        BuyTypeDetailWindow.Instance.ParentButtonIsEnabled = this.IsEnabled;
        BuyTypeDetailWindow.Instance.AreAllButtonsDisabled = this.AreAllDisabled;
        break;
      case GameButtonType.TechType:
        if (this.Tag == null || !(this.Tag is TechType))
          return;
        Tech tech = DatabaseContent.TechPrototypes[ (int) this.Tag ];
        Tech parentTech = null;
        if ( this.ParentButton != null && this.ParentButton.Tag != null && this.ParentButton.Tag is TechType )
          parentTech = DatabaseContent.TechPrototypes[ (int)this.ParentButton.Tag ];
        // Picks the unit to show for a tech. For a bonus ship type under the hacking category, it
        // uses the first unit type in DatabaseContent.UnitTypes with the same ShipType and level 1
        // or lower. The choice is then swapped for the local player's own copy of that type.
        ForegroundUnitType typeDataToUse = DatabaseContent.TechUnitTypes[ (int) tech.Type ];
        if ( parentTech != null && parentTech.IsShipDesignHackingCategory
          && typeDataToUse != null && DatabaseContent.BonusShipTypeDictionary[(int)typeDataToUse.Immutable.ShipType] )
        {
          //use the first-level unit type of the same ship type
          foreach ( ForegroundUnitType iterUnitType in DatabaseContent.UnitTypes )
          {
            if ( iterUnitType == null )
              continue;
            if ( iterUnitType.Immutable.ShipType != typeDataToUse.Immutable.ShipType )
              continue;
            if ( iterUnitType.Immutable.ShipLevel > 1 )
              continue;
            typeDataToUse = iterUnitType;
            break;
          }
        }
        Player useLocalPlayer = Game.Instance.players[ Game.Instance.relatedPlayer ];
        typeDataToUse = useLocalPlayer.UnitTypes[ (int) typeDataToUse.Immutable.Type ];
        bool isUnlocked = useLocalPlayer.UnlockedTechTypes.Contains( tech.Type );
        TechTypeDetailWindow.Instance.Item = typeDataToUse;
        TechTypeDetailWindow.Instance.Tech = tech;
        TechTypeDetailWindow.Instance.ParentButtonIsEnabled = this.IsEnabled;
        TechTypeDetailWindow.Instance.IsAlreadyUnlocked = isUnlocked;
        TechTypeDetailWindow.Instance.IsShipDesignHack = false;
        if ( parentTech != null )
          TechTypeDetailWindow.Instance.IsShipDesignHack = parentTech.IsShipDesignHackingCategory;
        break;
      case GameButtonType.TechTypeCategory:
        if (this.Tag == null || !(this.Tag is TechType))
          return;
        Tech cat = DatabaseContent.TechPrototypes[(int)this.Tag];
        ZenmevelGUIManager.Instance.AddLineToNextTooltip(cat.NameFull + "\n" + cat.CategoryDescription, TooltipLinePriorityType.Normal);
        break;
      case GameButtonType.Give:
        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.GiveShipsB, TooltipLinePriorityType.Normal);
        break;
      case GameButtonType.Unload:
        // Aggregates the cargo of the selected transports per unit type into four slots: count,
        // summed max health, summed health, and the health percentage derived from those sums.
        Dictionary<ForegroundObjectType, long[]> dictionary = new Dictionary<ForegroundObjectType, long[]>();
        Player midLocalPlayer = Game.Instance.players[Game.Instance.relatedPlayer];
        long[] value;
        int transportedCount = 0;
        foreach (ForegroundObject fgObject in Game.Instance.selectedObjs)
        {
          if (fgObject.TransportObjects == null || fgObject.TransportObjects.Count == 0)
            continue;
          foreach (ForegroundObject transportObject in fgObject.TransportObjects)
          {
            if (!dictionary.ContainsKey(transportObject.UnitData.Immutable.Type))
              dictionary[transportObject.UnitData.Immutable.Type] = new long[4];
            value = dictionary[transportObject.UnitData.Immutable.Type];
            value[0]++;
            value[1] += transportObject.UnitData.MaxHealth;
            value[2] += transportObject.Health;
            transportedCount++;
          }
        }
        List<string> list = new List<string>();
        foreach (KeyValuePair<ForegroundObjectType, long[]> kv in dictionary)
        {
          // Example: two carried ships with max health 1000 each and health 1000 and 500 give 1500
          // / 2000 × 100 = 75.
          kv.Value[3] = (int)System.Math.Round((double)kv.Value[2] / kv.Value[1] * 100);
          list.Add(midLocalPlayer.UnitTypes[(int)kv.Key].Immutable.ShortName + "       x" + kv.Value[0] + "          " + kv.Value[3] + "%");
        }
        // Lines are sorted as plain strings, and at most 30 of them are joined into the tooltip.
        list.Sort();
        int lineCount = 1;
        string text = "";
        foreach (string str in list)
        {
          if (text != "")
            text += "\n";
          text += str;
          ++lineCount;
          if (lineCount > 30)
            break;
        }
        if (lineCount > 1)
          --lineCount;
        if (text == "")
          text = Language.NoSelectedShips;
        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.TransportUnload1 + transportedCount + Language.TransportUnload2 + "\n" + text, TooltipLinePriorityType.Normal);
        break;
      case GameButtonType.ConstructorQueue:
        if (this.Tag == null || !(this.Tag is ForegroundObject))
          return;
        // Lists the tagged constructor's queue, one line per item. The first item shows
        // built/scheduled and the others only scheduled; an empty queue shows EmptyQ.
        ForegroundObject constructor = (ForegroundObject)this.Tag;
        string queueText = "";
        int itemCount = 0;
        bool isFirstItem = true;
        if (constructor.BuyQueue != null)
        {
          foreach (BuyQueueItem buyQueueItem in constructor.BuyQueue)
          {
            if (queueText != "")
              queueText += "\n";
            queueText = queueText + DatabaseContent.FgPrototypes[(int)buyQueueItem.TypeToBuild].UnitData.Immutable.ShortName + "     (" + (isFirstItem ? buyQueueItem.NumberBuilt + "/" + buyQueueItem.NumberScheduled : buyQueueItem.NumberScheduled.ToString()) + ")";
            isFirstItem = false;
            ++itemCount;
          }
        }
        if (itemCount == 0)
        {
          queueText = Language.EmptyQ;
          itemCount = 1;
        }
        ZenmevelGUIManager.Instance.AddLineToNextTooltip(constructor.UnitData.Immutable.TypeName + Language.DockBuildQ + "\n" + queueText, TooltipLinePriorityType.Normal);
        break;
      case GameButtonType.OpenStatsWindow:
        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.GameButton_OpenStatsWindow_Tooltip, TooltipLinePriorityType.Normal);
        break;
      case GameButtonType.OpenPerPlayerControlsWindow:
        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("GameButton_OpenPerPlayerControlsWindow_Tooltip"), TooltipLinePriorityType.Normal);
        break;
      case GameButtonType.SwitchBetweenGalaxyAndPlanetView:
        ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue("GameButton_SwitchBetweenGalaxyAndPlanetView_Tooltip"), TooltipLinePriorityType.Normal);
        break;
      case GameButtonType.ShipColony:
        this.ShowHoverForShipList(Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).ColonyShips, Language.ShipColony, false);
        break;
      case GameButtonType.ShipCommand:
        this.ShowHoverForShipList(Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).CommandStations, Language.ShipCommand, false);
        break;
      case GameButtonType.ShipEngineer:
        this.ShowHoverForShipList(Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).Engineers, Language.ShipEngineer, false);
        break;
      case GameButtonType.ShipMobileBuilder:
        this.ShowHoverForShipList(Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).MobileBuilders, Language.ShipMobileBuilder, false);
        break;
      case GameButtonType.ShipScience:
        this.ShowHoverForShipList(Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).ScienceLabs, Language.ShipScience, false);
        break;
      case GameButtonType.ShipSpaceDock:
        this.ShowHoverForShipList(Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).SpaceDocks, Language.ShipSpaceDock, false);
        break;
      case GameButtonType.Reactors:
        this.ShowHoverForShipList(Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).HumanReactors, Language.Reactors, false);
        break;
      case GameButtonType.LowPower:
        this.ShowHoverForShipList(Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).HumanLowPower, Language.LowPower, true);
        break;
      case GameButtonType.ShipScouts:
        this.ShowHoverForShipList(Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).ScoutsAndMissiles, Language.ShipScouts, false);
        break;
    }
  }
  #endregion
  #region drawing

  public int DrawBuyTypeText(ForegroundUnitType shopUnitType, UnityRenderer R, List<ForegroundObject> Selected, bool HighlightBackColorRed, bool IsShipPlacement, int TemplateIndex)
  {
    return 0;
  }


#endregion
#region ui

  /// <summary>
  /// Returns the skin style captured by the constructor.
  /// </summary>
  public GUIStyle Style
  {
    get
    {
      return this.style;
    }
  }

  /// <summary>
  /// Draws the button in three stages: it picks RenderStatus, fetches or builds the cached layered
  /// texture for that status, then draws the center label and the per-type text. Any exception is
  /// written to an error file and shown as a local message instead of reaching the caller.
  /// </summary>
  public void RenderSelf(Rect buttonRect, bool IsEnabled)
  {
    // step records how far drawing got. The catch block writes it together with the cell's row and
    // column.
    int step = 0;
    try
    {
      step = 1;
      this.RenderStatus = GameButtonRenderStatus.Normal;
      step = 2;
      switch (this.Type)
      {
        case GameButtonType.BuyType:
          step = 3;
          ForegroundUnitType fgUnitType = (ForegroundUnitType)this.Tag;
          if (fgUnitType == null)
            return;
          Player local = Game.Instance.players[ Game.Instance.relatedPlayer ];
          step = 4;
          // A buy entry starts from its unit's own background color. Maroon marks it as not
          // buildable here.
          this.RenderStatus = fgUnitType.Immutable.BuyButtonBackgroundColor;
          // Maroon when there is no building object or it lacks supply, when its planet is null,
          // or when the planet's TeamUnits[0] entry reports no supply and the object gives no
          // supply of its own.
          if ( !( Game.Instance.buildingObject != null && Game.Instance.buildingObject.HasSupply )
            || ( Game.Instance.buildingObject.CurrentPlanet == null
              || !Game.Instance.buildingObject.CurrentPlanet.TeamUnits[ 0 ].PlanetHasSupply
                && ( Game.Instance.buildingObject == null || !Game.Instance.buildingObject.UnitData.Immutable.ProvidesSelfSupply ) ) )
          {
            this.RenderStatus = GameButtonRenderStatus.Maroon;
          }
          string reason;
          step = 5;
          if ( Game.Instance.LocalCurrentPlanetNonSim != null )
          {
            step = 6;
            if ( !local.CanBuildTypeOnPlanet( fgUnitType, Game.Instance.LocalCurrentPlanetNonSim, out reason ) )
            {
              this.RenderStatus = GameButtonRenderStatus.Maroon;
            }
            step = 7;
            if ( this.RenderStatus == GameButtonRenderStatus.Maroon )
            {
            }
            else
            {
              step = 8;
              // A command station is maroon when the planet already has an orbital command station
              // that is a home station or belongs to another player.
              if ( fgUnitType.Immutable.ShipType == ShipType.Command_Station
                && ( Game.Instance.LocalCurrentPlanetNonSim.OrbitalCommandStation != null
                && ( Game.Instance.LocalCurrentPlanetNonSim.OrbitalCommandStation.UnitData.Immutable.Type == ForegroundObjectType.OrbitalCommandStationHome
                   || !( Game.Instance.LocalCurrentPlanetNonSim.OrbitalCommandStation.UnitData.PlayerNumber == local.Number ) ) ) )
              {
                this.RenderStatus = GameButtonRenderStatus.Maroon;
              }
              else
              {
                step = 9;
                switch ( fgUnitType.Immutable.Type )
                {
                  // Harvesters need the shown planet to be controlled by the local team, and fewer
                  // harvesters than energy capsules on it.
                  case ForegroundObjectType.MetalHarvester:
                  case ForegroundObjectType.MetalHarvesterII:
                  case ForegroundObjectType.MetalHarvesterIII:
                    step = 10;
                    if ( !Player.AreSameTeam( Game.Instance.LocalCurrentPlanetNonSim.ControllingPlayer, Game.Instance.relatedPlayer ) )
                      this.RenderStatus = GameButtonRenderStatus.Maroon;
                    else if ( ( fgUnitType.Immutable.Type == ForegroundObjectType.MetalHarvester
                             || fgUnitType.Immutable.Type == ForegroundObjectType.MetalHarvesterII
                             || fgUnitType.Immutable.Type == ForegroundObjectType.MetalHarvesterIII )
                           && Game.Instance.LocalCurrentPlanetNonSim.FgMetalHarvesters.Count >= Game.Instance.LocalCurrentPlanetNonSim.FgEnergyCapsules.Count )
                    {
                      this.RenderStatus = GameButtonRenderStatus.Maroon;
                    }
                    break;
                  // Exo shields are maroon once their count on the planet reaches the number of
                  // harvesters.
                  case ForegroundObjectType.HarvesterExoShield:
                    step = 11;
                    int count = 0;
                    foreach ( ForegroundObject fgObject in Game.Instance.LocalCurrentPlanetNonSim.FgPlayerUnits )
                    {
                      if ( fgObject.UnitData.Immutable.Type == ForegroundObjectType.HarvesterExoShield )
                        ++count;
                    }
                    if ( count >= Game.Instance.LocalCurrentPlanetNonSim.FgHarvesters.Count )
                    {
                      this.RenderStatus = GameButtonRenderStatus.Maroon;
                    }
                    break;
                }
              }
            }
          }
          break;

        case GameButtonType.BuyQueueReset:
          step = 12;
          // Copied on every draw, so the reset button flashes in step with that shared toggle.
          this.IsRedFlash = Circle.UseAltColorForBuilding;
          break;
      }

      step = 13;
      // Red flash beats everything. An enabled button keeps its status, except that a Normal
      // build-highlight tab that is not highlighted is dimmed to Light. A disabled button is
      // DisabledLight when AreAllDisabled is set and DisabledFull otherwise.
      if ( this.IsRedFlash )
        this.RenderStatus = GameButtonRenderStatus.Red;
      else if ( this.IsEnabled )
      {
        if ( this.RenderStatus == GameButtonRenderStatus.Normal )
        {
          if ( this.UseBuildHighlight && !this.IsHighlighted )
            this.RenderStatus = GameButtonRenderStatus.Light;
        }
      }
      else if ( this.AreAllDisabled )
        this.RenderStatus = GameButtonRenderStatus.DisabledLight;
      else
        this.RenderStatus = GameButtonRenderStatus.DisabledFull;

      step = 14;
      Texture2D main = null;
      switch ( this.Type )
      {
        case GameButtonType.BuyType:
        {
          step = 15;
          ForegroundUnitType unitType = (ForegroundUnitType)this.Tag;
          // The niche image is centered in a 64-pixel width and raised 16 from the bottom.
          // Example: an image of size 32 gets a left offset of (64 − 32) / 2 = 16. The cache entry
          // is per unit type, so all templates of a unit share it.
          if ( GameButton.buyTypeImages[ (int)unitType.Immutable.Type ] == null )
            GameButton.buyTypeImages[ (int)unitType.Immutable.Type ] = new GameButton.GameButtonImage( this.BgImage, this.Image, null,
                      unitType.Immutable.NicheImage, unitType.Immutable.NicheImage == null ? 0 : (64 - unitType.Immutable.NicheImage.DesiredImageSize) / 2,
                      16 );
          GameButton.GameButtonImage gbImage = GameButton.buyTypeImages[ (int)unitType.Immutable.Type ];
          main = gbImage.GetManyLayerTexture( this.RenderStatus ).FinalTexture;
        }
        break;
        case GameButtonType.BuyQueueItemDisplay:
        {
          step = 16;
          BuyQueueItem queueItem = (BuyQueueItem)this.Tag;
          if ( queueItem != null )
          {
            step = 17;
            if ( GameButton.queueTypeImages[ (int)queueItem.TypeToBuild ] == null )
              GameButton.queueTypeImages[ (int)queueItem.TypeToBuild ] = new GameButton.GameButtonImage( this.BgImage, this.Image, null );
            GameButton.GameButtonImage gameButtonImage = GameButton.queueTypeImages[ (int)queueItem.TypeToBuild ];
            main = gameButtonImage.GetManyLayerTexture( this.RenderStatus ).FinalTexture;
          }
          break;
        }
        case GameButtonType.TechType:
        {
          step = 1801;
          if (this.Tag == null)
            return;
          step = 1802;
          TechType techType = (TechType)this.Tag;
          step = 1803;
          ForegroundUnitType typeData = DatabaseContent.TechUnitTypes[ (int)techType ];
          step = 1804;
          if (this.DrawTechCheck)
          {
            step = 19;
            // Unlocked techs use the checked cache, which adds TechCheckImage as a third layer.
            // The others use the plain cache, with the same niche placement as buy entries.
            if ( GameButton.techTypeCheckedImages[ (int)techType ] == null )
              GameButton.techTypeCheckedImages[ (int)techType ] = new GameButton.GameButtonImage( this.BgImage, this.Image, GameButton.TechCheckImage,
                typeData == null ? null : typeData.Immutable.NicheImage,
                typeData != null && typeData.Immutable.NicheImage != null ? ( 64 - typeData.Immutable.NicheImage.DesiredImageSize) / 2 : 0 , 16);
            GameButton.GameButtonImage gameButtonImage = GameButton.techTypeCheckedImages[ (int)techType ];
            main = gameButtonImage.GetManyLayerTexture( this.RenderStatus ).FinalTexture;
          }
          else
          {
            step = 20;
            if ( GameButton.techTypeImages[ (int)techType ] == null )
              GameButton.techTypeImages[ (int)techType ] = new GameButton.GameButtonImage( this.BgImage, this.Image, null,
                typeData == null ? null : typeData.Immutable.NicheImage,
                typeData != null && typeData.Immutable.NicheImage != null ? (64 - typeData.Immutable.NicheImage.DesiredImageSize) / 2 : 0, 16 );
            GameButton.GameButtonImage gameButtonImage = GameButton.techTypeImages[ (int)techType ];
            main = gameButtonImage.GetManyLayerTexture( this.RenderStatus ).FinalTexture;
          }
          break;
        }
        case GameButtonType.BuyQueueType:
          step = 21;
          if ( GameButton.typeImages[ (int)this.Type ] == null)
            GameButton.typeImages[ (int)this.Type ] = new GameButton.GameButtonImage( this.BgImage, this.Image, null );
          if ( GameButton.typeAltImages[ (int)this.Type ] == null )
            GameButton.typeAltImages[ (int)this.Type ] = new GameButton.GameButtonImage( this.BgImage, this.ImageAlt, null );
          ForegroundObject fg = (ForegroundObject)this.Tag;
          if (fg != null)
          {
            step = 22;
            // Shows Image (repeat) while the tagged object loops and ImageAlt (once) while it does
            // not.
            GameButton.GameButtonImage gbImage = fg.IsBuyQueueLooping ? GameButton.typeImages[(int) this.Type] : GameButton.typeAltImages[(int) this.Type];
            main = gbImage.GetManyLayerTexture( this.RenderStatus ).FinalTexture;
          }
          break;
        case GameButtonType.BuyQueuePlayPause:
        case GameButtonType.ProductionPlayPause:
          step = 23;
          if ( GameButton.typeImages[ (int)this.Type ] == null )
            GameButton.typeImages[ (int)this.Type ] = new GameButton.GameButtonImage( this.BgImage, this.Image, null );
          if ( GameButton.typeAltImages[ (int)this.Type ] == null )
            GameButton.typeAltImages[ (int)this.Type ] = new GameButton.GameButtonImage( this.BgImage, this.ImageAlt, null );
          if ( this.Tag != null && this.Tag is ForegroundObject )
          {
            step = 24;
            ForegroundObject fgp = (ForegroundObject)this.Tag;
            if ( fgp != null )
            {
              step = 25;
              // Shows Image (pause) while the queue is enabled and ImageAlt (play) while it is
              // paused.
              GameButton.GameButtonImage gbImage = fgp.IsBuyQueueEnabled ? GameButton.typeImages[ (int)this.Type ] : GameButton.typeAltImages[ (int)this.Type ];
              main = gbImage.GetManyLayerTexture( this.RenderStatus ).FinalTexture;
            }
          }
          break;
        default:
        {
          step = 26;
          // All other types share one cached composite per button type, built from the first such
          // button drawn.
          if ( GameButton.typeImages[ (int)this.Type ] == null )
            GameButton.typeImages[ (int)this.Type ] = new GameButton.GameButtonImage( this.BgImage, this.Image, null );
          GameButton.GameButtonImage gbImage = GameButton.typeImages[ (int)this.Type ];
          main = gbImage.GetManyLayerTexture( this.RenderStatus ).FinalTexture;
          break;
        }
      }

      step = 27;
      if (main != null)
      {
        step = 28;
        // The texture is drawn at its own size, shifted 11 pixels left and 18 up from the button
        // rectangle.
        Rect dims = new Rect(buttonRect.xMin - 11f, buttonRect.yMin - 18f, main.width, main.height);
        Game.Instance.renderer.DrawGUITexture( main, dims, ScaleMode.ScaleAndCrop, true );
      }
      step = 29;
      if ( this.CenterText != "" )
      {
        step = 30;
        // The label is drawn in the button rectangle widened by 15 pixels on each side, using the
        // tint stored from an earlier draw.
        ZenmevelGUIManager.Instance.DrawTextViaRenderer( new Rect( buttonRect.x - 15f, buttonRect.y - 15f, buttonRect.width + 30f, buttonRect.height + 30f ), this.CenterText,
          this.CenterTextFont, true, true, this.BgColorToUse );
      }
      step = 31;
      string text = "";
      int textWidth = -1;
      int textHeight = -1;
      Color textColor = ColorMath.White;
      FontType textFont = FontType.TinyBold;
      // Default text placement: 15 pixels left of the button and 36 below its top, across the
      // button width plus 30. Types that set textOffsetY to 0 draw over the button instead.
      int textOffsetX = -15;
      int textOffsetY = 36;
      bool boldText = false;
      bool parseTextFormatting = true;
      // Resets the label tint and font after use. A template abbreviation set below therefore
      // shows its color and font from the next draw on.
      this.BgColorToUse = ColorMath.White;
      this.CenterTextFont = FontType.TinyBold;
      switch ( this.Type )
      {
        case GameButtonType.Give:
          step = 32;
          text = Language.GiveButton;
          textColor = ColorMath.White;
          textOffsetY = 0;
          boldText = true;
          break;
        case GameButtonType.Unload:
          step = 33;
          text = Language.UnloadButton;
          textColor = ColorMath.White;
          textOffsetY = 0;
          boldText = true;
          break;
        case GameButtonType.BuyQueueReset:
          step = 34;
          text = Language.ResetButton;
          textColor = ColorMath.White;
          textOffsetY = 0;
          boldText = true;
          break;
        case GameButtonType.BuyType:
          step = 35;
          ForegroundUnitType fgUnitType = (ForegroundUnitType)this.Tag;
          ModularShipTemplate specificTemplate = null;
          if ( this.SecondaryTag != null && this.SecondaryTag is int )
          {
            step = 36;
            specificTemplate = ModularShipTemplate.GetModuleTemplateObjectFromTemplateIndex( fgUnitType, (int)this.SecondaryTag );
          }
          Player relevantLocalPlayer = Game.Instance.players[ Game.Instance.relatedPlayer ];
          // Reads the local player's own copy of the unit for caps and energy.
          fgUnitType = relevantLocalPlayer.UnitTypes[ (int)fgUnitType.Immutable.Type ];
          if ( this.IsEnabled )
          {
            step = 37;
            // capRemaining stays -1 when no cap applies. Modules use the lowest cap among the
            // selected ships; other units use the cap at the first selected object's planet, or at
            // no planet when nothing is selected. Negative results are raised to 0.
            int capRemaining = -1;
            if ( fgUnitType.Immutable.UsesShipCap && Game.Instance.Options.UseShipCap
              || fgUnitType.Immutable.ShipType == ShipType.ShipModule )
            {
              step = 38;
              if ( fgUnitType.Immutable.ShipType == ShipType.ShipModule )
                capRemaining = ShipModuleFunctions.GetLowestModuleCapAmongShips( Game.Instance.selectedObjs, fgUnitType.Immutable.Type, false );
              else if (Game.Instance.selectedObjs.Count > 0 && Game.Instance.selectedObjs[0] != null)
                capRemaining = fgUnitType.GetShipCapRemaining( Game.Instance.selectedObjs[ 0 ].CurrentPlanet );
              else
                capRemaining = fgUnitType.GetShipCapRemaining( null );
              if ( capRemaining < 0 )
                capRemaining = 0;
            }
            // The energy warning needs the unit to use more energy than the player's net energy
            // minus buffer, a positive energy use, at least one resource event so far, and a cap
            // that is not zero.
            if ( fgUnitType.EnergyUse > relevantLocalPlayer.GetNetEnergyMinusBuffer() && fgUnitType.EnergyUse > 0 && relevantLocalPlayer.HasHadResourceEvent && capRemaining != 0 )
            {
              step = 39;
              text = Language.NotEnoughEnergyButtons;
              textColor = ColorMath.EnergyInner;
              textFont = FontType.TinyBold;
            }
            else if ( capRemaining >= 0 )
            {
              step = 40;
              if ( specificTemplate == null )
                this.CenterText = "";
              else
              {
                this.CenterText = specificTemplate.Abbreviation;
                this.CenterTextFont = FontType.SmallBold;
                this.BgColorToUse = fgUnitType.Immutable.TemplateTextColor;
              }
              // The cap is shown as three digits, for example 7 as "007", in dark red at 0.
              text = capRemaining.ToString( "000" );
              textColor = capRemaining == 0 ? ColorMath.DarkRed : ColorMath.White;
              textFont = FontType.TinyBold;
            }
          }
          break;
        case GameButtonType.TechType:
          step = 41;
          Tech typeTech = DatabaseContent.TechPrototypes[ (int)this.Tag ];
          Player localPlayer = Game.Instance.players[ Game.Instance.relatedPlayer ];
          if ( this.IsEnabled )
          {
            step = 42;
            if (typeTech.CostsHeroUnlockPointsInsteadOfKnowledge)
            {
              if (typeTech.PurchaseCost > localPlayer.GetAvailableModuleUnlockPoints())
              {
                // The shortage text is skipped for techs under the
                // CategoryUnlockShipDesignHackedBonusTypes category.
                if (!(this.ParentButton != null && this.ParentButton.Tag != null && this.ParentButton.Tag is TechType) || !((TechType) this.ParentButton.Tag == TechType.CategoryUnlockShipDesignHackedBonusTypes))
                {
                  step = 43;
                  text = Language.Current.GetValue("NotEnoughUnlockPointsButtons");
                  textColor = ColorMath.KnowledgeInner;
                  textFont = FontType.TinyBold;
                }
              }
            }
            else
            {
              if (typeTech.PurchaseCost > localPlayer.StoredKnowledge)
              {
                if (!(this.ParentButton != null && this.ParentButton.Tag != null && this.ParentButton.Tag is TechType) || !((TechType) this.ParentButton.Tag == TechType.CategoryUnlockShipDesignHackedBonusTypes))
                {
                  step = 43;
                  text = Language.NotEnoughKnowledgeButtons;
                  textColor = ColorMath.KnowledgeInner;
                  textFont = FontType.TinyBold;
                }
              }
            }
          }
          break;
        case GameButtonType.BuyTypeCategory:
          break;
        case GameButtonType.BuyQueueItemDisplay:
          step = 44;
          BuyQueueItem queueItem = (BuyQueueItem)this.Tag;
          if (queueItem == null)
          {
            return;
          }
          step = 45;
          ForegroundUnitType queueItemData = Game.Instance.players[ Game.Instance.relatedPlayer ].UnitTypes[ (int)queueItem.TypeToBuild ];
          bool hasRoom = true;

          // A module needs a free attachment point on the queue's owner, and a capped unit needs
          // cap left at the owner's planet; otherwise the counts turn red.
          if (queueItemData.Immutable.ShipType == ShipType.ShipModule)
            hasRoom = ShipModuleFunctions.GetNumberOfAttachmentPointsAvailableForModuleType(queueItem.Parent, queueItemData.Immutable.Type, true) > 0;
          else if (queueItemData.Immutable.UsesShipCap && Game.Instance.Options.UseShipCap)
            hasRoom = queueItemData.GetShipCapRemaining( queueItem.Parent.CurrentPlanet ) > 0;

          ModularShipTemplate queueItemSpecificTemplate = null;
          if ( this.SecondaryTag != null && this.SecondaryTag is int )
          {
            queueItemSpecificTemplate = ModularShipTemplate.GetModuleTemplateObjectFromTemplateIndex( queueItemData, (int)this.SecondaryTag );
          }
          // Shows built/scheduled, for example "3/10", with the template abbreviation on the line
          // above when the item has a template.
          string addendumString = queueItem.NumberBuilt.ToString("##0") + "/" + queueItem.NumberScheduled.ToString("##0");
          if ( queueItemSpecificTemplate != null )
          {
            addendumString = queueItemSpecificTemplate.Abbreviation + "\n" + addendumString;
          }
          
          text = addendumString;
          textColor = hasRoom ? ColorMath.LightBlue : ColorMath.Red;
          textFont = FontType.TinyBold;
          // Treats the item as the current build when its type matches the owner's next build type
          // and either the owner's queue is empty or its template matches the front item's.
          // Remaining build time is drawn only while metal is stored and the queue is enabled.
          if (queueItem.TypeToBuild == queueItem.Parent.NextBuildType 
            && ( !( queueItem.Parent.BuyQueue != null && queueItem.Parent.BuyQueue.Count != 0 )
              || queueItem.TemplateIndex == queueItem.Parent.BuyQueue[0].TemplateIndex )
          )
          {
            step = 46;
            FInt percent = queueItem.Parent.UnitData.GetBuildPercent( queueItem.Parent.StoredBuildMetal );
            if ( percent < Mat.Zero )
              percent = Mat.Zero;
            if ( percent > Mat.One )
              percent = Mat.One;
            if ( queueItem.Parent.StoredBuildMetal > Mat.Zero && queueItem.Parent.IsBuyQueueEnabled )
            {
              step = 47;
              int buildSeconds = queueItem.Parent.NextBuildUnitData.GetBuildSecondsDisplayOnly( 
                queueItem.Parent, 
                queueItem.Parent.AssistingObjects,
                queueItem.Parent.StoredBuildMetal );
              string str = Configuration.ToMinutesString( buildSeconds );
              ZenmevelGUIManager.Instance.DrawTextViaRenderer( new Rect( buttonRect.x, buttonRect.y - 10f, buttonRect.width, buttonRect.height ), str,
                FontType.TinyBold, true, false, ColorMath.White );
            }
          }
          break;
        case GameButtonType.ConstructorQueue:
          step = 48;
          if (this.Tag != null && this.Tag is ForegroundObject)
          {
            step = 49;
            ForegroundObject fgObject = (ForegroundObject)this.Tag;
            int remainingCount = 0;
            double buildPercent = 0;
            if (fgObject.BuyQueue != null)
            {
              step = 50;
              foreach (BuyQueueItem bqi in fgObject.BuyQueue)
                remainingCount += bqi.NumberScheduled - (fgObject.IsBuyQueueLooping ? 0 : bqi.NumberBuilt);
            }
            if (fgObject.NextBuildUnitData != null)
            {
              step = 51;
              // Progress of the next build, clamped to 0..1 and scaled to a percentage, then drawn
              // rounded over the button.
              buildPercent = fgObject.NextBuildUnitData.GetBuildPercent(fgObject.StoredBuildMetal).ToDoubleNonSim();
              if (buildPercent < 0)
                buildPercent = 0;
              if (buildPercent > 1)
                buildPercent = 1;
              buildPercent *= 100;
            }
            step = 52;
            text = remainingCount.ToString("#,##0");
            textColor = ColorMath.White;
            ZenmevelGUIManager.Instance.DrawTextViaRenderer(new Rect(buttonRect.x, buttonRect.y, buttonRect.width, buttonRect.height), System.Math.Round(buildPercent) + "%", FontType.MediumInfo, true, true, ColorMath.White);
          }
          break;
        case GameButtonType.OpenStatsWindow:
          step = 53;
          text = Language.GameButton_OpenStatsWindow;
          textColor = this.IsRedFlash ? ColorMath.Red : ColorMath.White;
          textOffsetY = 0;
          boldText = true;
          break;
        case GameButtonType.OpenPerPlayerControlsWindow:
          step = 54;
          text = Language.Current.GetValue("GameButton_OpenPerPlayerControlsWindow");
          textColor = this.IsRedFlash ? ColorMath.Red : ColorMath.White;
          textOffsetY = 0;
          boldText = true;
          break;
        case GameButtonType.ChampionModuleMenuText:
          step = 540;
          text = Language.Current.GetValue("GameButton_ChampionModuleMenuText");
          textFont = FontType.LightSmall;
          // A very large box and no formatting parsing, so the menu text is drawn as one unwrapped
          // run from the cell's left edge.
          textWidth = 10000;
          textHeight = 10000;
          textOffsetX = 0;
          textColor = ColorMath.White;
          parseTextFormatting = false;
          textOffsetY = 0;
          break;
        case GameButtonType.SwitchBetweenGalaxyAndPlanetView:
          step = 55;
          text = Language.Current.GetValue("GameButton_SwitchBetweenGalaxyAndPlanetView");
          textColor = this.IsRedFlash ? ColorMath.Red : ColorMath.White;
          textOffsetY = 0;
          boldText = true;
          break;
        case GameButtonType.ShipColony:
        {
          step = 56;
          int count = Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).ColonyShips.Count;
          // Drawing enables the button only while the group has ships, which also makes its click
          // and hover live.
          this.IsEnabled = count > 0;
          if ( this.IsEnabled )
          {
            step = 57;
            text = count.ToString( "#,##0" );
            textColor = ColorMath.White;
            textFont = FontType.TinyBold;
          }
          break;
        }
        case GameButtonType.ShipCommand:
        {
          step = 58;
          int count = Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).CommandStations.Count;
          this.IsEnabled = count > 0;
          if ( this.IsEnabled )
          {
            step = 59;
            text = count.ToString( "#,##0" );
            textColor = ColorMath.White;
            textFont = FontType.TinyBold;
          }
          break;
        }
        case GameButtonType.ShipEngineer:
        {
          step = 60;
          int count = Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).Engineers.Count;
          this.IsEnabled = count > 0;
          if ( this.IsEnabled )
          {
            step = 61;
            text = count.ToString( "#,##0" );
            textColor = ColorMath.White;
            textFont = FontType.TinyBold;
          }
          break;
        }
        case GameButtonType.ShipMobileBuilder:
        {
          step = 62;
          int count = Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).MobileBuilders.Count;
          this.IsEnabled = count > 0;
          if ( this.IsEnabled )
          {
            step = 63;
            text = count.ToString( "#,##0" );
            textColor = ColorMath.White;
            textFont = FontType.TinyBold;
          }
          break;
        }
        case GameButtonType.ShipScience:
        {
          step = 64;
          int count = Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).ScienceLabs.Count;
          this.IsEnabled = count > 0;
          if ( this.IsEnabled )
          {
            step = 65;
            text = count.ToString( "#,##0" );
            textColor = ColorMath.White;
            textFont = FontType.TinyBold;
          }
          break;
        }
        case GameButtonType.ShipSpaceDock:
        {
          step = 66;
          int count = Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).SpaceDocks.Count;
          this.IsEnabled = count > 0;
          if ( this.IsEnabled )
          {
            step = 67;
            text = count.ToString( "#,##0" );
            textColor = ColorMath.White;
            textFont = FontType.TinyBold;
          }
          break;
        }
        case GameButtonType.Reactors:
        {
          step = 68;
          int count = Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).HumanReactors.Count;
          this.IsEnabled = count > 0;
          if ( this.IsEnabled )
          {
            step = 69;
            text = count.ToString( "#,##0" );
            textColor = ColorMath.White;
            textFont = FontType.TinyBold;
          }
          break;
        }
        case GameButtonType.LowPower:
        {
          step = 70;
          int count = Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).HumanLowPower.Count;
          this.IsEnabled = count > 0;
          if ( this.IsEnabled )
          {
            step = 71;
            text = count.ToString( "#,##0" );
            textColor = ColorMath.White;
            textFont = FontType.TinyBold;
          }
          break;
        }
        case GameButtonType.ShipScouts:
        {
          step = 74;
          int count = Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).ScoutsAndMissiles.Count;
          this.IsEnabled = count > 0;
          if ( this.IsEnabled )
          {
            step = 75;
            text = count.ToString( "#,##0" );
            textColor = ColorMath.White;
            textFont = FontType.TinyBold;
          }
          break;
        }
      }
      step = 76;
      if ( text != "" )
      {
        // Sizes left at -1 default to the button width plus 30 and the button height.
        if ( textWidth == -1 )
          textWidth = Mathf.RoundToInt( buttonRect.width + 30f );
        if ( textHeight == -1 )
          textHeight = Mathf.RoundToInt( buttonRect.height );
        step = 77;
        ZenmevelGUIManager.Instance.DrawTextViaRenderer( new Rect( buttonRect.x + textOffsetX, buttonRect.y + textOffsetY, (float)textWidth, (float)textHeight ), text, textFont, parseTextFormatting, boldText, textColor );
      }
    }
    catch ( Exception e )
    {
      // Records the cell's row, column and step with the exception, then shows a short local
      // message; the exception does not propagate.
      Configuration.WriteToErrorFile( "ButtonSelfRenderErrors.txt", "row:" + this.Row + ", col:" + this.Col + ", debugStep:" + step, e.ToString() );
      ZenmevelGUIManager.Instance.AddLocalMessage( "ButtonSelfRender Error" );
    }
  }


  /// <summary>
  /// Counts how many 20-column pages this tab's flat buy list needs. It uses the same column-break
  /// rule as the flat layout in InitializeType, filtered against the first selected object. Returns
  /// 0 without a Buy tag or a selection.
  /// </summary>
  public int GetNumberOfPagesInThisButtonBuyMenu()
  {
    if ( this.Tag == null || !(this.Tag is Buy) )
      return 0;
    Buy this_buySub = (Buy)this.Tag;
    if ( Game.Instance.selectedObjs.Count == 0 )
      return 0;
    ForegroundObject fgObject = Game.Instance.selectedObjs[ 0 ];
    ForegroundUnitType shopUnitType;
    Player local = Game.Instance.players[ Game.Instance.relatedPlayer ];
    int count = 0;
    bool firstShipType = true;
    ShipType previousType = ShipType.None;
    foreach ( ForegroundObjectType subType in this_buySub.SubTypes )
    {
      shopUnitType = local.UnitTypes[ (int)subType ];
      if ( !HelperGetShouldActuallyIncludeBuyButtonFor( fgObject, shopUnitType, local ) )
        continue;
      if ( firstShipType )
        firstShipType = false;
      else if ( !shopUnitType.Immutable.IsStackedOnPriorBuyEntry
        && ( !( shopUnitType.Immutable.IsTriangleOrBonusFleetShip || shopUnitType.Immutable.ShipType == ShipType.Scout )
          || shopUnitType.Immutable.ShipType != previousType ) )
        ++count;
      previousType = shopUnitType.Immutable.ShipType;
    }
    // pages is the number of columns, which is one more than the number of breaks. Example: 45
    // columns give 45 / 20 = 2 with remainder 5, so 3 pages; with no entries the result is 1.
    int pages = ( count + 1 );
    //each page is 20 items
    int mod = pages % 20;
    int pagesNeeded = pages / 20;
    if ( mod > 0 )
      ++pagesNeeded;
    return pagesNeeded;
  }

#endregion
#region nested types

  private class TypeText
  {
    public ForegroundObjectType Type;
    public string Text;

    public TypeText( ForegroundObjectType Type, string Text )
    {
      this.Type = Type;
      this.Text = Text;
    }
  }

  /// <summary>
  /// One cached button composite, pre-tinted once for each GameButtonRenderStatus, so drawing only
  /// selects a texture.
  /// </summary>
  public class GameButtonImage
  {
    public ManyLayerTexture Button;
    public ManyLayerTexture ButtonLight;
    public ManyLayerTexture ButtonRed;
    public ManyLayerTexture ButtonMaroon;
    public ManyLayerTexture ButtonDisabledFull;
    public ManyLayerTexture ButtonDisabledLight;
    public ManyLayerTexture ButtonLightHardpointBuy;
    public ManyLayerTexture ButtonAdvancedLightHardpointBuy;
    public ManyLayerTexture ButtonMediumHardpointBuy;
    public ManyLayerTexture ButtonHeavyHardpointBuy;

    /// <summary>
    /// Four-layer version, whose third overlay is placed at the given offsets. A null ButtonImage
    /// falls back to OverlayImage1, which then serves as both base and first layer.
    /// </summary>
    public GameButtonImage( GameImage ButtonImage, GameImage OverlayImage1, GameImage OverlayImage2, GameImage OverlayImage3, int OverlayImage3OffsetFromLeft, int OverlayImage3OffsetFromBottom )
    {
      if ( ButtonImage == null )
        ButtonImage = OverlayImage1;
      this.Button = CreateQuad( ButtonImage, OverlayImage1, OverlayImage2, OverlayImage3, ColorMath.White, OverlayImage3OffsetFromLeft, OverlayImage3OffsetFromBottom );
      this.ButtonLight = CreateQuad( ButtonImage, OverlayImage1, OverlayImage2, OverlayImage3, ColorMath.A180Gray160, OverlayImage3OffsetFromLeft, OverlayImage3OffsetFromBottom );
      this.ButtonRed = CreateQuad( ButtonImage, OverlayImage1, OverlayImage2, OverlayImage3, ColorMath.Red, OverlayImage3OffsetFromLeft, OverlayImage3OffsetFromBottom );
      this.ButtonMaroon = CreateQuad( ButtonImage, OverlayImage1, OverlayImage2, OverlayImage3, ColorMath.Maroon, OverlayImage3OffsetFromLeft, OverlayImage3OffsetFromBottom );
      this.ButtonDisabledFull = CreateQuad( ButtonImage, OverlayImage1, OverlayImage2, OverlayImage3, ColorMath.A80Gray, OverlayImage3OffsetFromLeft, OverlayImage3OffsetFromBottom );
      this.ButtonDisabledLight = CreateQuad( ButtonImage, OverlayImage1, OverlayImage2, OverlayImage3, ColorMath.A140Gray, OverlayImage3OffsetFromLeft, OverlayImage3OffsetFromBottom );
      this.ButtonLightHardpointBuy = CreateQuad( ButtonImage, OverlayImage1, OverlayImage2, OverlayImage3, ColorMath.LIGHT_HARDPOINT_BUY_COLOR, OverlayImage3OffsetFromLeft, OverlayImage3OffsetFromBottom );
      this.ButtonAdvancedLightHardpointBuy = CreateQuad( ButtonImage, OverlayImage1, OverlayImage2, OverlayImage3, ColorMath.ADVANCED_LIGHT_HARDPOINT_BUY_COLOR, OverlayImage3OffsetFromLeft, OverlayImage3OffsetFromBottom );
      this.ButtonMediumHardpointBuy = CreateQuad( ButtonImage, OverlayImage1, OverlayImage2, OverlayImage3, ColorMath.MEDIUM_HARDPOINT_BUY_COLOR, OverlayImage3OffsetFromLeft, OverlayImage3OffsetFromBottom );
      this.ButtonHeavyHardpointBuy = CreateQuad( ButtonImage, OverlayImage1, OverlayImage2, OverlayImage3, ColorMath.HEAVY_HARDPOINT_BUY_COLOR, OverlayImage3OffsetFromLeft, OverlayImage3OffsetFromBottom );
    }

    /// <summary>
    /// Three-layer version with the same null fallback for the base image.
    /// </summary>
    public GameButtonImage( GameImage ButtonImage, GameImage OverlayImage1, GameImage OverlayImage2 )
    {
      if ( ButtonImage == null )
        ButtonImage = OverlayImage1;
      this.Button = CreateTri( ButtonImage, OverlayImage1, OverlayImage2, ColorMath.White );
      this.ButtonLight = CreateTri( ButtonImage, OverlayImage1, OverlayImage2, ColorMath.A180Gray160 );
      this.ButtonRed = CreateTri( ButtonImage, OverlayImage1, OverlayImage2, ColorMath.Red );
      this.ButtonMaroon = CreateTri( ButtonImage, OverlayImage1, OverlayImage2, ColorMath.Maroon );
      this.ButtonDisabledFull = CreateTri( ButtonImage, OverlayImage1, OverlayImage2, ColorMath.A80Gray );
      this.ButtonDisabledLight = CreateTri( ButtonImage, OverlayImage1, OverlayImage2, ColorMath.A140Gray );
      this.ButtonLightHardpointBuy = CreateTri( ButtonImage, OverlayImage1, OverlayImage2, ColorMath.LIGHT_HARDPOINT_BUY_COLOR );
      this.ButtonAdvancedLightHardpointBuy = CreateTri( ButtonImage, OverlayImage1, OverlayImage2, ColorMath.ADVANCED_LIGHT_HARDPOINT_BUY_COLOR );
      this.ButtonMediumHardpointBuy = CreateTri( ButtonImage, OverlayImage1, OverlayImage2, ColorMath.MEDIUM_HARDPOINT_BUY_COLOR );
      this.ButtonHeavyHardpointBuy = CreateTri( ButtonImage, OverlayImage1, OverlayImage2, ColorMath.HEAVY_HARDPOINT_BUY_COLOR );
    }

    /// <summary>
    /// Builds a four-layer texture with all layers in the same tint, diffuse type and zero values.
    /// </summary>
    private static ManyLayerTexture CreateQuad( GameImage BaseImage, GameImage Layer1, GameImage Layer2, GameImage Layer3, Color Tint, int Layer3OffsetFromLeft, int Layer3OffsetFromBottom )
    {
      return ManyLayerTexture.CreateQuadLayer( BaseImage, Layer1, Layer2, Layer3,
        Tint, Tint, Tint, Tint,
        TextureLayerType.Diffuse, TextureLayerType.Diffuse, TextureLayerType.Diffuse, TextureLayerType.Diffuse,
        0f, 0f, 0f, 0f,
        false, false, false,
        Layer3OffsetFromLeft, Layer3OffsetFromBottom );
    }

    /// <summary>
    /// Builds a three-layer texture with all layers in the same tint, diffuse type and zero values.
    /// </summary>
    private static ManyLayerTexture CreateTri( GameImage BaseImage, GameImage Layer1, GameImage Layer2, Color Tint )
    {
      return ManyLayerTexture.CreateTriLayer( BaseImage, Layer1, Layer2,
        Tint, Tint, Tint,
        TextureLayerType.Diffuse, TextureLayerType.Diffuse, TextureLayerType.Diffuse,
        0f, 0f, 0f,
        false, false );
    }

    /// <summary>
    /// Returns the texture for a render status. Any status not listed throws.
    /// </summary>
    public ManyLayerTexture GetManyLayerTexture( GameButtonRenderStatus RenderStatus )
    {
      switch ( RenderStatus )
      {
        case GameButtonRenderStatus.Normal:
          return this.Button;
        case GameButtonRenderStatus.Light:
          return this.ButtonLight;
        case GameButtonRenderStatus.Red:
          return this.ButtonRed;
        case GameButtonRenderStatus.Maroon:
          return this.ButtonMaroon;
        case GameButtonRenderStatus.DisabledFull:
          return this.ButtonDisabledFull;
        case GameButtonRenderStatus.DisabledLight:
          return this.ButtonDisabledLight;
        case GameButtonRenderStatus.LightHardpointBuy:
          return this.ButtonLightHardpointBuy;
        case GameButtonRenderStatus.AdvancedLightHardpointBuy:
          return this.ButtonAdvancedLightHardpointBuy;
        case GameButtonRenderStatus.MediumHardpointBuy:
          return this.ButtonMediumHardpointBuy;
        case GameButtonRenderStatus.HeavyHardpointBuy:
          return this.ButtonHeavyHardpointBuy;
        default:
          throw new Exception( "Unknown render status " + RenderStatus + "!" );
      }
    }
  }

#endregion
}
