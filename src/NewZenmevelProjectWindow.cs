/*
 * Shows a promotional window with a header image, scrolling localized text and two image buttons.
 * SubclassInit loads the button images and builds the controls. SubclassPreShow lays the controls
 * out against the window bounds and fills in the text, and Show makes the window visible. One
 * button opens an external web page through the operating system and closes the window; the other
 * only closes it.
 */
using System.Diagnostics;

using UnityEngine;

public class NewZenmevelProjectWindow : AbstractZenmevelWindow
{
	public static NewZenmevelProjectWindow Instance = new NewZenmevelProjectWindow();

	private GameImage imgButtonBackToGame;

	private GameImage imgViewProject;

	private ZenmevelLabel header = null;

	private ZenmevelLabel textToShow = null;

	private ZenmevelButton backButton = null;

	private ZenmevelButton projectButton = null;

	private NewZenmevelProjectWindow() : base(WindowOrderTier.Bottom)
	{
		this.AllowsDragging = false;
		this.SuppressesGameHUD = true;
	}

	protected override void SubclassReinitializeForNewGame()
	{
	}

	protected override void SubclassInit()
	{
		this.imgButtonBackToGame = Game.Instance.LoadImage("Sequel/BackToGame", 256, CompressionType.None, TextureWrapMode.Clamp);
		this.imgViewProject = Game.Instance.LoadImage("Sequel/ViewProject", 256, CompressionType.None, TextureWrapMode.Clamp);
		this.header = this.AddLabel(400, 256, string.Empty);
		this.header.SetTexture(Game.aiwSequeInGameHeader.Texture);
		this.textToShow = this.AddLabel(550, 240, string.Empty);
		this.textToShow.UseScrolling = true;
		this.BeginRow();
		this.projectButton = this.AddButton(180, 90, string.Empty, delegate
		{
			System.Diagnostics.Process.Start("https://crowdfunding.example/projects/studio/sequel/");
			this.ShouldBeDrawnNextGUIFrame = false;
		});
		this.projectButton.OverlayImage = this.imgViewProject;
		this.backButton = this.AddButton(180, 90, string.Empty, delegate
		{
			this.ShouldBeDrawnNextGUIFrame = false;
		});
		this.backButton.OverlayImage = this.imgButtonBackToGame;
		this.EndRow();
		this.SetFromControls();
	}

	protected override void SubclassPreShow()
	{
		// Pins the back button to the bottom-right corner and puts the project button 8 units to
		// its left. With a window 560 wide and 180-wide buttons, back sits at x 380 and project at
		// 192.
		this.backButton.childBounds.y = Bounds.height - this.backButton.childBounds.height;
		this.backButton.childBounds.x = Bounds.width - this.backButton.childBounds.width;
		this.projectButton.childBounds.y = this.backButton.childBounds.y;
		this.projectButton.childBounds.x = this.backButton.childBounds.x - this.projectButton.childBounds.width - 8f;
		// Centres the header horizontally inside the window.
		this.header.childBounds.x = (Bounds.width - this.header.childBounds.width) / 2f;
		this.textToShow.SetText(Language.Current.GetValue("SequelText"));
		this.CenterWindow();
	}

	protected override bool SubclassPreRender()
	{
		this.CenterWindow();
		return true;
	}

	public void Show()
	{
		// Does nothing while the window is already visible. Before the first initialization it
		// runs PreShow directly.
		if (!this.ShouldBeDrawnNextGUIFrame)
		{
			if (!this.HasInitialized)
			{
				this.PreShow();
			}
			this.ShouldBeDrawnNextGUIFrame = true;
		}
	}
}
