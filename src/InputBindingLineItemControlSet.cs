/// <summary>
/// One row of the key-binding list: a name label, a label showing what the bind is currently set
/// to, and an edit button, all added hidden to the parent window's current layout.
/// InitializeFromKeyBind fills the row from a binding and shows it, and Hide blanks it out when the
/// page has fewer bindings than rows.
/// </summary>
public class InputBindingLineItemControlSet
{
	#region Public members
	public InputBindings.InputKeyBinding Binding = null;
	public ZenmevelLabel BindingNameLabel = null;
	public ZenmevelLabel CurrentBindDescriptionLabel = null;
	public ZenmevelButton OpenBindEditorWindowButton = null;
	#endregion

	#region Private members
	private KeyBindData bindData = null;
	#endregion

	public InputBindingLineItemControlSet(AbstractZenmevelWindow ParentWindow)
	{
		this.BindingNameLabel = ParentWindow.AddLabel(400, 20, "");
		BindingNameLabel.SetMouseoverDelegate(delegate
		{
			// bindData is assigned in InitializeFromKeyBind, which is also the only path that
			// makes this label visible.
			ZenmevelGUIManager.Instance.AddLineToNextTooltip(bindData.Description, TooltipLinePriorityType.Normal);
		});
		this.CurrentBindDescriptionLabel = ParentWindow.AddLabel(300, 20, "");
		this.OpenBindEditorWindowButton = ParentWindow.AddButton(100, 26, Language.Current.GetValue("EditInputBinding"),
			delegate
			{
				// Setting this flag first makes the menu's next PreShow redraw the current page
				// with the edited binds, instead of resetting to the default tab, once the editor
				// window returns.
				InputBindingsMenu.Instance.SkipReinitializationOnNextPreShow = true;
				EditInputBindingWindow.Instance.Show(this.Binding);
			});

		this.Hide();
	}

	public void InitializeFromKeyBind( InputBindings.InputKeyBinding Binding )
	{
		this.Binding = Binding;
		bindData = KeyBindData.GetDataForBind(this.Binding.Bind);
		BindingNameLabel.SetText(bindData.Name);
		CurrentBindDescriptionLabel.SetText(this.Binding.GetHumanReadableDescription());

		this.Show();
	}

	public void Hide()
	{
		BindingNameLabel.IsVisible = false;
		CurrentBindDescriptionLabel.IsVisible = false;
		OpenBindEditorWindowButton.IsVisible = false;
	}

	private void Show()
	{
		BindingNameLabel.IsVisible = true;
		CurrentBindDescriptionLabel.IsVisible = true;
		OpenBindEditorWindowButton.IsVisible = true;
	}
}
