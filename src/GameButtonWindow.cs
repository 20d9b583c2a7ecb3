/*
 * One bottom-tier window per button category, created by Initialize, each drawing the game's
 * visible buttons of its category as rows of self-rendering button sets. PerformPreGUILogic draws
 * a window only when a visible button of its category exists, and hides every non-Global window
 * while the galaxy view is on. SubclassPreRender packs matching buttons from
 * Game.Instance.ButtonRows into the sets, sizes the window, and stacks it above the drawn windows
 * that come before it in Instances. Clicks and mouseovers go back to the GameButton itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class GameButtonWindow : AbstractZenmevelWindow
{

	public readonly GameButtonCategory GameButtonCategory;

	/// <summary>
	/// The most button rows this window can show: 6 for BuyOrTech, 1 for the other categories.
	/// </summary>
	private readonly int MaxRows;

	public static List<GameButtonWindow> Instances = new List<GameButtonWindow>();

	/// <summary>
	/// Returns at once when windows already exist; otherwise adds one per category from Global up
	/// to the Length sentinel, and this order later decides stacking.
	/// </summary>
	public static void Initialize()
	{
		if ( Instances.Count > 0 )
			return;
		for ( GameButtonCategory type = global::GameButtonCategory.Global; type < global::GameButtonCategory.Length; type++ )
			Instances.Add( new GameButtonWindow( type ) );
	}

	private readonly List<ZenmevelButtonSetSelfRender> buttonSets = new List<ZenmevelButtonSetSelfRender>();

	private GameButtonWindow( GameButtonCategory GameButtonCategory ) : base(WindowOrderTier.Bottom)
	{
		IsPaletteStyleWindow = true;
		AllowsDragging = false;
		this.GameButtonCategory = GameButtonCategory;

		switch ( GameButtonCategory )
		{
			case global::GameButtonCategory.Global:
				this.MaxRows = 1;
				break;
			case global::GameButtonCategory.ShipSpecific:
				this.MaxRows = 1;
				break;
			case global::GameButtonCategory.BuyOrTech:
				this.MaxRows = 6;
				break;
			case global::GameButtonCategory.BuyQueue:
				this.MaxRows = 1;
				break;
			default:
				// Any category without a row count here, Length included, throws.
				throw new Exception("GameButtonWindow.ctor: invalid GameButtonCategory");
		}
	}

	protected override void SubclassReinitializeForNewGame()
	{
	}


	protected override void SubclassInit()
	{
		// Builds MaxRows identical sets at 40 pixels per item with scrollbars off;
		// SubclassPreRender fills them in list order.
		for ( int i = this.MaxRows -1; i >= 0; i-- )
		{
			ZenmevelButtonSetSelfRender buttonSet = this.AddButtonSetSelfRender( 800, 48, 35, null, this.HandleButtonClick );
			buttonSet.SetWidthPerItem( 40 );
			buttonSet.AlwaysShowScrollbar = false;
			buttonSet.NeverShowScrollbar = true;
			buttonSet.MouseoverCorrectionType = ZenmevelButtonSetSelfRenderMouseoverCorrectionType.ForGameButtonWindow;
			buttonSet.SetItemMouseoverDelegate( this.HandleButtonMouseover );
			this.buttonSets.Add( buttonSet );
		}
		this.SetFromControls();
	}


	public override void PerformPreGUILogic()
	{
		if ( !( Game.Instance != null && !Game.Instance.InLobby && !Game.Instance.IsExportingUnitRelativeChart && Game.Instance.RunStatus != RunStatus.LobbyOnly &&
			!ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow() ) || ( Game.Instance.ShowGalaxyView && this.GameButtonCategory != global::GameButtonCategory.Global ) ) {
			this.ShouldBeDrawnNextGUIFrame = false;
		} else {
			//this takes VISIBILITY into account, so button windows with nothing visible are not drawn
			bool canDraw = false;
			foreach ( GameButton[] theButtonList in Game.Instance.ButtonRows )
			{
				foreach ( GameButton theButton in theButtonList )
				{
					// Every visible button in each row is tested until one of this bar's category
					// is found, which makes this bar drawable.
					if ( theButton.IsVisible )
					{
						if ( GameButtonTypeData.Dictionary[(int)theButton.Type].Category == this.GameButtonCategory )
						{
							canDraw = true;
							break;
						}
					}
				}
				if ( canDraw )
					break;
			}

			if ( canDraw != this.ShouldBeDrawnNextGUIFrame )
				this.ShouldBeDrawnNextGUIFrame = canDraw;
		}
	}
	protected override bool SubclassPreRender()
	{
		int theArrayIndex = 0;
		int buttonSetIndex = 0;
		int maxWidth = 0;
		bool foundAnyButtons = false;
		while ( theArrayIndex < Game.Instance.ButtonRows.Count && buttonSetIndex < this.buttonSets.Count )
		{
			GameButton[] theList = Game.Instance.ButtonRows[theArrayIndex];
			ZenmevelButtonSetSelfRender buttonSet = this.buttonSets[buttonSetIndex];
			// The shared static list is cleared for each game row before collecting that row's
			// items.
			tempButtonList.Clear();
			
			int numForThisRow = 0;
			int blanks = 0;
			bool foundAnyButtonsThisRow = false;
			for ( int i = 0; i < theList.Length; i++ )
			{
				GameButton theButton = theList[i];
				// A matching visible button also adds any pending gaps to the row's width, so gaps
				// count only when a match follows them.
				if ( theButton.IsVisible )
				{
					if ( GameButtonTypeData.Dictionary[(int)theButton.Type].Category == this.GameButtonCategory )
					{
						tempButtonList.Add( theButton );
						numForThisRow++;
						numForThisRow += blanks;
						blanks = 0;
						foundAnyButtons = true;
						foundAnyButtonsThisRow = true;
					}
				} else {
					// A hidden button becomes a null gap once this row or any earlier row has
					// matched, which keeps positions aligned. Trace: match, hidden, hidden, match,
					// hidden gives 5 items but a width of 4, so 160 pixels.
					if ( tempButtonList.Count > 0 || foundAnyButtons )
					{
						tempButtonList.Add(null);
						blanks++;
					}
				}
			}
			// A row fills the next set only if it had a match; otherwise the same set waits for
			// the next game row. The loop ends when either game rows or sets run out.
			if ( tempButtonList.Count > 0 && foundAnyButtonsThisRow )
			{
				buttonSet.SetItems( tempButtonList );
				buttonSet.SetWidth( 40 * numForThisRow );
				buttonSetIndex++;
				if ( maxWidth < numForThisRow )
					maxWidth = numForThisRow;
			}
		
			theArrayIndex++;
		}
		// Filled sets stack upward, the first one lowest: with two filled sets, the first is at y
		// 60 and the second at 10. Unused sets are hidden at y 0.
		int y = 10 + ( 50 * ( buttonSetIndex - 1 ) );
		for ( int i = 0; i < this.buttonSets.Count; i++ )
		{
			ZenmevelButtonSetSelfRender buttonSet = this.buttonSets[i];
			if ( i < buttonSetIndex )
			{
				buttonSet.IsVisible = true;
				buttonSet.childBounds.y = y;
				y -= 50;
			} else {
				buttonSet.IsVisible = false;
				buttonSet.childBounds.y = 0;
			}
		}

		this.SetFromControls();
		// The width is set after SetFromControls, as the widest row's count times 40.
		this.SetWidth( 40 * maxWidth );

		// The bottom starts 10 pixels above the screen bottom and is raised to 15 above the top of
		// any earlier drawn window in Instances, so windows stack in Initialize order.
		int requestedYMax = Game.Instance.ActualHeight - 10;
		for ( int i = 0; i < Instances.Count; i++ )
		{
			GameButtonWindow window = Instances[i];
			if ( window == this )
				break;
			int otherYMin = (int)window.Bounds.yMin - 15;
			if ( window.ShouldBeDrawnNextGUIFrame && otherYMin < requestedYMax )
				requestedYMax = otherYMin;
		}
		this.SetPosition( 10, requestedYMax - this.Bounds.height );

		return true;
	}

	private void HandleButtonClick( IBoundedSelfRenderer ClickedBaseItem, bool IsDoubleClick )
	{
		if ( ClickedBaseItem == null )
			return;

		GameButton clickedButton = (GameButton)ClickedBaseItem;

		// Only whether the click was a left click is passed on to DoTypeClicked.
		ClickType clickType = ZenmevelMouseInput.NonGUIInstance.ForGUI_GetClickType();
		clickedButton.DoTypeClicked( clickType == ClickType.Left, true );
	}

	private void HandleButtonMouseover( IBoundedSelfRenderer BaseItem )
	{
		if ( BaseItem == null )
			return;

		GameButton clickedButton = (GameButton)BaseItem;
		clickedButton.HandleMouseover();
	}


	/// <summary>
	/// Returns the top of the Global window, or 0 when no window has that category.
	/// </summary>
	public static int GetTopYOfGlobalGameButtonWindow()
	{
		int highestY = 0;

		for ( int i = 0; i < Instances.Count; i++ )
		{
			GameButtonWindow window = Instances[i];
			if ( window.GameButtonCategory == global::GameButtonCategory.Global )
				highestY = (int)window.Bounds.yMin;
		}

		return highestY;
	}

	
	private static readonly List<IBoundedSelfRenderer> tempButtonList = new List<IBoundedSelfRenderer>();
}
