using EZData;
using TorleVan.UI;

/// <summary>
/// Text of the sliding warning banner and the action its tap runs.
/// </summary>
public class Banner_Model : UIModel
{
	private Banner_View view;

	public Banner_View.WarningAction action;

	public Banner_Model(Banner_View view)
	{
		this.view = view;
	}

	private readonly Property<string> _privateTextProperty = new Property<string>();
	public Property<string> TextProperty { get { return _privateTextProperty; } }
	public string Text { get { return TextProperty.GetValue(); } set { TextProperty.SetValue(value); } }

	/// <summary>
	/// A tap runs the warning's action, if any, and moves on to the next warning.
	/// </summary>
	public void Tap()
	{
		Banner_View.WarningAction tapAction = action;
		action = null;
		if (tapAction != null)
		{
			tapAction();
		}
		view.next();
	}
}
