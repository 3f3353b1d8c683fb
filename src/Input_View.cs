using TorleVan.UI;

/// <summary>
/// Input box over the screen (UiTag.POP_Input).
/// </summary>
public class Input_View : UIInterface
{
	/// <summary>
	/// Gets the text typed; returning true closes the box.
	/// </summary>
	public delegate bool InputAction(string text);

	private Input_Model model;

	void Awake()
	{
		model = new Input_Model(this);
		initContext(model);
	}

	public void pop(string title, string hint, string buttonText, InputAction action)
	{
		model.Title = Localization.Get(title);
		model.Hint = Localization.Get(hint);
		model.ButtonText = Localization.Get(buttonText);
		model.InputText = string.Empty;
		model.action = action;
		show();
	}

	public override void back()
	{
		hide();
	}
}
