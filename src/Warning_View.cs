using TorleVan.UI;

/// <summary>
/// Message box with a title (the login screen's popWindow, and UiTag.POP_Msg in the game).
/// </summary>
public class Warning_View : UIInterface
{
	private Warning_Model model;

	void Awake()
	{
		model = new Warning_Model(this);
		initContext(model);
	}

	/// <summary>
	/// Opens the box; type as in Warning_Model.
	/// </summary>
	public void pop(string title, string text, int type)
	{
		model.Title = title;
		model.Text = text;
		setType(type);
	}

	/// <summary>
	/// Type 0 closes the box, any other type shows it with that kind of button.
	/// </summary>
	public void setType(int type)
	{
		model.Type = type;
		if (type == 0)
		{
			if (IsShown)
			{
				hide();
			}
		}
		else if (!IsShown)
		{
			show();
		}
	}

	/// <summary>
	/// Only the OK box closes on back.
	/// </summary>
	public override void back()
	{
		if (model.Type == 1)
		{
			setType(0);
		}
	}
}
