/*
 * Data behind a two-button dialog: it holds the bound message and two optional callbacks set
 * through Dialog_View.setMsg, and each button runs its callback, if any, and then hides the view.
 */
using UnityEngine;
using EZData;
using TorleVan.UI;

public class Dialog_Model : UIModel
{
	private readonly Property<string> _privateMsgProperty = new Property<string>();
	
	private Dialog_View view;

	public Dialog_Model(Dialog_View view)
	{
		this.view = view;
	}
	
	public Dialog_View.DialogCancel cancel;
	public Dialog_View.DialogAction action;


	public Property<string> MsgProperty
	{
		get { return _privateMsgProperty; }
	}
	
	public string Msg
	{
		get { return MsgProperty.GetValue(); }
		set { MsgProperty.SetValue(value); }
	}

	public void Onclick()
	{

	}
	
	public void leftButton()
	{
		if(cancel != null)
		{
			cancel();
		}
		view.hide ();
	}

	public void rightButton()
	{
		if(action != null)
		{
			action();
		}
		view.hide ();
	}
}
