/*
 * Lists each unit type in the current selection with its count, average health percent and lowest
 * health percent, in a bottom-tier palette window pinned near the lower-right corner. Each
 * pre-render pass rebuilds three static per-type tallies from the selected objects, sorts the
 * types and hands them to a button set, then resizes and repositions the window. The button set's
 * display delegate reads those tallies, so rows reflect the last pre-render pass. Clicking a row
 * narrows the selection by deselecting objects, depending on which key bind is held.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SelectionDescriptionWindow : AbstractZenmevelWindow
{
    #region Constructors and Reinitialization
    public static SelectionDescriptionWindow Instance = new SelectionDescriptionWindow();
    public const int LINE_HEIGHT = 16;

    /// <summary>
    /// At this many types or more the list stops growing and is capped at the 480 pixel maximum set
    /// in SubclassInit.
    /// </summary>
    const int MAX_TYPES_WITHOUT_SCROLLING = 30; //30 * 16 is 480

    /// <summary>
    /// Private, so the static Instance is the only window; it cannot be dragged.
    /// </summary>
    SelectionDescriptionWindow() : base( WindowOrderTier.Bottom )
    {
        IsPaletteStyleWindow = true;

        AllowsDragging = false;
    }
    protected override void SubclassReinitializeForNewGame()
    {
        if (this.buttonSet != null)
            this.buttonSet.ClearItems();

        if ( tempKeysList != null )
            tempKeysList.Clear();
        workingCountByUnitType.Clear();
        workingTotalHealthByUnitType.Clear();
        workingMinimumHealthByUnitType.Clear();
    }
    protected override void SubclassInit()
    {
        this.ToolbarTextFont = FontType.BlackSmall;

        this.ToolbarText = Language.WindowHeader_Selection;

        this.maxButtonSetHeight = 480;
        this.buttonSet = this.AddButtonSet<ForegroundUnitType>(200, this.maxButtonSetHeight, LINE_HEIGHT, null, delegate (ForegroundUnitType ClickedItem, bool IsDoubleClick)
        {
            if ( Game.Instance == null || Game.Instance.selectedObjs == null ) return;

            foreach ( ForegroundObject obj in Game.Instance.selectedObjs )
            {
                // SuperMiddleClick is checked first and deselects objects of the clicked type,
                // keeping the rest; MiddleClick keeps only objects sharing its ShipType; a plain
                // click keeps only objects of exactly the clicked type.
                if (Game.Instance.ActiveKeyBinds[(int)KeyBind.SuperMiddleClick]) {
                        if ( obj.UnitData == ClickedItem )//type
                            obj.IsSelectedNonSim = false;
                    }
                else if (Game.Instance.ActiveKeyBinds[(int)KeyBind.MiddleClick]) {
                        if ( obj.UnitData.Immutable.ShipType != ClickedItem.Immutable.ShipType )//class
                            obj.IsSelectedNonSim = false;
                    }
                else {//Plain click
                        if ( obj.UnitData != ClickedItem )//individual
                            obj.IsSelectedNonSim = false;
                    }
            }
        }, delegate (ForegroundUnitType ItemToDisplay)
        {
            ZenmevelGUIContent content = ZenmevelGUIContent.GetNextFree();

            // A type with no tally entry shows just its short name.
            if ( workingCountByUnitType.ContainsKey(ItemToDisplay) )
            {
                tempBuffer.Clear();
                FInt count = (FInt)workingCountByUnitType[ItemToDisplay];
                // One percent of a single unit's max health. Example: MaxHealth 2000 gives 20;
                // units at 1600 and 1000 total 2600, average 1300, so 65%, and the minimum 1000
                // gives 50%, shown as "x2  65%/50%".
                FInt maxOfSingleInstanceInTenths = (FInt)ItemToDisplay.MaxHealth / (FInt)100;
                // MaxHealth under 100 would make the divisor zero; clamping to one makes the
                // percentages equal raw health instead.
                if ( maxOfSingleInstanceInTenths <= 0 )
                    maxOfSingleInstanceInTenths = Mat.One;
                FInt avgPercent = workingTotalHealthByUnitType[ItemToDisplay] / count / maxOfSingleInstanceInTenths;
                FInt minPercent = workingMinimumHealthByUnitType[ItemToDisplay] / maxOfSingleInstanceInTenths;
                tempBuffer.Add( ItemToDisplay.Immutable.ShortName ).Add( " x" ).Add( count.IntValue ).Add( "  " ).Add( avgPercent.IntValue ).Add( "%/" ).Add( minPercent.IntValue ).Add( "%" );
                content.Text = tempBuffer.ToString();
            }
            else
            {
                content.Text = ItemToDisplay.Immutable.ShortName;
            }

            content.TextFont = FontType.SmallInfo;

            return content;
        } );

        this.buttonSet.AlwaysShowScrollbar = false;
        
        this.buttonSet.SetGetGUIStyleForItemDelegate( delegate ( ForegroundUnitType Item ) {
            // Every row uses the same skin style, whatever the item.
            return MainCameraLogic.Instance.CurrentSkin.customStyles[1];
        });

        this.SetFromControls();
    }
    public override void PerformPreGUILogic()
    {
        // Hidden in the lobby, at game start, with no selection, while a HUD-suppressing window is
        // open, or in galaxy view.
        if (Game.Instance == null || Game.Instance.InLobby || Game.Instance.RunStatus == RunStatus.GameStart || Game.Instance.selectedObjs == null || Game.Instance.selectedObjs.Count == 0 || ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow() ||  Game.Instance.ShowGalaxyView)
            this.ShouldBeDrawnNextGUIFrame = false;
        else
        {
            this.ShouldBeDrawnNextGUIFrame = true;
        }
    }
    #endregion

    #region Rendering
    /// <summary>
    /// Static buffers are shared by all instances and are cleared and refilled on each pre-render
    /// pass.
    /// </summary>
    static readonly ZenmevelCharacterBuffer tempBuffer = new ZenmevelCharacterBuffer();
    readonly static Dictionary<ForegroundUnitType, int> workingCountByUnitType = new Dictionary<ForegroundUnitType, int>();
    readonly static Dictionary<ForegroundUnitType, FInt> workingTotalHealthByUnitType = new Dictionary<ForegroundUnitType, FInt>();
    readonly static Dictionary<ForegroundUnitType, int> workingMinimumHealthByUnitType = new Dictionary<ForegroundUnitType, int>();
    readonly static List<ForegroundUnitType> tempKeysList = new List<ForegroundUnitType>();
    ZenmevelButtonSet<ForegroundUnitType> buttonSet = null;
    int maxButtonSetHeight = 0;
    protected override bool SubclassPreRender()
    {
        this.ToolbarText = Language.WindowHeader_Selection + Game.Instance.selectedObjs.Count;

        workingCountByUnitType.Clear();
        workingTotalHealthByUnitType.Clear();
        workingMinimumHealthByUnitType.Clear();

        // One pass builds the count, the health sum as FInt and the lowest health as int for each
        // type.
        foreach ( ForegroundObject fo in Game.Instance.selectedObjs )
        {
            if ( !workingCountByUnitType.ContainsKey(fo.UnitData) )
                workingCountByUnitType[fo.UnitData] = 1;
            else
                workingCountByUnitType[fo.UnitData]++;

            if ( !workingTotalHealthByUnitType.ContainsKey(fo.UnitData) )
                workingTotalHealthByUnitType[fo.UnitData] = (FInt)fo.Health;
            else
                workingTotalHealthByUnitType[fo.UnitData] += fo.Health;

            if ( !workingMinimumHealthByUnitType.ContainsKey(fo.UnitData) )
                workingMinimumHealthByUnitType[fo.UnitData] = fo.Health;
            else if ( workingMinimumHealthByUnitType[fo.UnitData] > fo.Health )
                workingMinimumHealthByUnitType[fo.UnitData] = fo.Health;
        }

        tempKeysList.Clear();
        tempKeysList.AddRange(workingCountByUnitType.Keys);

        // Orders by ship type name, then by ship level ascending, then by type name; names are
        // compared only when the underlying values differ.
        tempKeysList.Sort( delegate ( ForegroundUnitType Left, ForegroundUnitType Right ) {
            if ( Left.Immutable.ShipType != Right.Immutable.ShipType )
                return Left.Immutable.ShipTypeName.CompareTo(Right.Immutable.ShipTypeName);
            else if ( Left.Immutable.ShipLevel != Right.Immutable.ShipLevel )
                return Left.Immutable.ShipLevel.CompareTo(Right.Immutable.ShipLevel);
            else if ( Left.Immutable.Type != Right.Immutable.Type )
                return Left.Immutable.TypeName.CompareTo(Right.Immutable.TypeName);
            else
                return 0;
        } );

        this.buttonSet.SetItems(tempKeysList);

        // Below the cap the list is exactly one LINE_HEIGHT row per type.
        if ( tempKeysList.Count >= MAX_TYPES_WITHOUT_SCROLLING )
            this.buttonSet.SetHeight(maxButtonSetHeight);
        else
            this.buttonSet.SetHeight(LINE_HEIGHT * tempKeysList.Count);

        // Positioning reads Bounds, so it runs after the controls have applied the new height.
        this.SetFromControls();
        // Sits 15 pixels left of the planetary summary window when it is shown, otherwise 10
        // pixels from the right edge, and always 10 pixels above the bottom.
        if (PlanetarySummaryWindow.Instance.ShouldBeDrawnNextGUIFrame)
        {
            this.SetPosition(PlanetarySummaryWindow.Instance.Bounds.x - this.Bounds.width - 15, Game.Instance.ActualHeight - this.Bounds.height - 10);
        }
        else
        {
            this.SetPosition(Game.Instance.ActualWidth - this.Bounds.width - 10, Game.Instance.ActualHeight - this.Bounds.height - 10);
        }

        return true;
    }
    #endregion
}
