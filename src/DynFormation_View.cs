/*
 * Creates and binds its model in Awake; show and hide only call the base class, and back does
 * nothing.
 */
using TorleVan.UI;
using UnityEngine;

public class DynFormation_View : UIInterface
{
    private DynFormation_Model model;

	void Awake()
	{	
		model = new DynFormation_Model(this);
		initContext (model);
	}

	public override void show()
	{
		base.show();
	}

	public override void hide()
	{
		base.hide();
	}

	public override void back()
	{
	}
	
}
