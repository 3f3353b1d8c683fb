/*
 * Creates its model on Awake and binds it as context; show and hide defer to the base class, and
 * back does nothing.
 */
using UnityEngine;
using TorleVan.UI;

public class ColonizeFactory_View : UIInterface {


	private ColonizeFactory_Model model;

	private void Awake ()
	{
		this.model = new ColonizeFactory_Model (this);
		initContext (model);

	}
	
	public override void show ()
	{
		base.show ();
	}

	public override void hide ()
	{
		base.hide ();
	}
	
	public override void back ()
	{
		
	}
	
}
