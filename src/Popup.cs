/*
 * Shows a single centred message with an OK button that closes it. Show stores the text and raises
 * the visibility flag; the text is measured and laid out only in SubclassPreShow.
 */
using UnityEngine;

public class Popup : AbstractZenmevelWindow
{
	public static Popup Instance = new Popup();

	public string Content = "";

	private ZenmevelLabel label = null;

	private ZenmevelButton btnOK = null;

	private Popup() : base(WindowOrderTier.Bottom)
	{
		this.IsPopupAndShouldPreventOtherInput = true;
		this.IsPaletteStyleWindow = true;
		this.CountsAsMainMenuWindow = false;
		this.IsInterruptWindow = true;
		this.IsCenteredDarkness = true;
	}

	protected override void SubclassReinitializeForNewGame()
	{
		this.Content = "";
	}

	protected override void SubclassInit()
	{
		this.label = base.AddLabel(20, 20, this.Content);
		this.label.childBounds.y = 40f;
		this.btnOK = base.AddButton(100, 26, Language.Current.GetValue("OK"), delegate
		{
			Popup.Instance.ShouldBeDrawnNextGUIFrame = false;
		});
		base.SetFromControls();
		this.CenterWindow();
	}

	protected override void SubclassPreShow()
	{
		// Text wraps at 450 units. The label is sized to the measured block, and the OK button is
		// placed 10 units below it. The window bounds are recomputed before the button is centred,
		// so the centring uses the new width.
		ZenmevelSize zenmevelSize = Game.Instance.renderer.MeasureGUIText(this.Content, 450, FontType.LightNormal);
		this.label.childBounds.width = (float)zenmevelSize.Width;
		this.label.childBounds.height = (float)zenmevelSize.Height;
		this.label.SetText(this.Content, FontType.LightNormal);
		this.btnOK.childBounds.y = this.label.childBounds.yMax + 10f;
		this.btnOK.childBounds.x = this.label.childBounds.x;
		base.SetFromControls();
		this.btnOK.childBounds.x = (Bounds.width - this.btnOK.childBounds.width) / 2f;
	}

	protected override bool SubclassPreRender()
	{
		this.CenterWindow();
		return base.SubclassPreRender();
	}

	public void Show(string Content)
	{
		this.Content = Content;
		this.ShouldBeDrawnNextGUIFrame = true;
	}
}
