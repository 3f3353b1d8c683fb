using UnityEngine;
using EZData;
using TorleVan.UI;

/// <summary>
/// Title, text and kind of the message box. Type 0 is closed, 1 has an OK button, 2 has no
/// button (it waits for the caller to close it), 3 asks for an update and opens APPURL.
/// </summary>
public class Warning_Model : UIModel
{
	/// <summary>
	/// Store address of the new version, sent by the centre server with a forced update.
	/// </summary>
	public static string APPURL = string.Empty;

	private Warning_View view;

	public Warning_Model(Warning_View view)
	{
		this.view = view;
	}

	private readonly Property<string> _privateTitleProperty = new Property<string>();
	public Property<string> TitleProperty { get { return _privateTitleProperty; } }
	public string Title { get { return TitleProperty.GetValue(); } set { TitleProperty.SetValue(value); } }

	private readonly Property<string> _privateTextProperty = new Property<string>();
	public Property<string> TextProperty { get { return _privateTextProperty; } }
	public string Text { get { return TextProperty.GetValue(); } set { TextProperty.SetValue(value); } }

	private readonly Property<int> _privateTypeProperty = new Property<int>();
	public Property<int> TypeProperty { get { return _privateTypeProperty; } }
	public int Type { get { return TypeProperty.GetValue(); } set { TypeProperty.SetValue(value); } }

	/// <summary>
	/// The update box stays open after sending the player to the store; the OK box closes.
	/// </summary>
	public void Confirm()
	{
		if (Type == 3)
		{
			if (!string.IsNullOrEmpty(APPURL))
			{
				Application.OpenURL(APPURL);
			}
		}
		else if (Type == 1)
		{
			view.setType(0);
		}
	}
}
