/*
 * Holds the bound texts of the input box and the action that Input_View.pop set. Confirm passes
 * the typed text to that action and closes the box when the action returns true. Cancel always
 * closes it.
 */
using EZData;
using TorleVan.UI;

/// <summary>
/// Title, hint, button label and typed text of the input box.
/// </summary>
public class Input_Model : UIModel
{
	private Input_View view;

	/// <summary>
	/// Replaced on each pop. When it is null, Confirm closes the box without checking the text.
	/// </summary>
	public Input_View.InputAction action;

	public Input_Model(Input_View view)
	{
		this.view = view;
	}

	private readonly Property<string> _privateTitleProperty = new Property<string>();
	public Property<string> TitleProperty { get { return _privateTitleProperty; } }
	public string Title { get { return TitleProperty.GetValue(); } set { TitleProperty.SetValue(value); } }

	private readonly Property<string> _privateHintProperty = new Property<string>();
	public Property<string> HintProperty { get { return _privateHintProperty; } }
	public string Hint { get { return HintProperty.GetValue(); } set { HintProperty.SetValue(value); } }

	private readonly Property<string> _privateButtonTextProperty = new Property<string>();
	public Property<string> ButtonTextProperty { get { return _privateButtonTextProperty; } }
	public string ButtonText { get { return ButtonTextProperty.GetValue(); } set { ButtonTextProperty.SetValue(value); } }

	private readonly Property<string> _privateInputTextProperty = new Property<string>();
	public Property<string> InputTextProperty { get { return _privateInputTextProperty; } }
	public string InputText { get { return InputTextProperty.GetValue(); } set { InputTextProperty.SetValue(value); } }

	/// <summary>
	/// The box closes only when the action accepts the text.
	/// </summary>
	public void Confirm()
	{
		// With no action the box closes. An action that returns false keeps the box open with the
		// typed text still in place.
		if (action == null || action(InputText))
		{
			view.hide();
		}
	}

	/// <summary>
	/// Closes without passing the text to the action.
	/// </summary>
	public void Cancel()
	{
		view.hide();
	}
}
