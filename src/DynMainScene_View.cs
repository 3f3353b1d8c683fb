/*
 * Creates and binds its model in Awake; Start and back are empty.
 */
using UnityEngine;
using TorleVan.UI;

public class DynMainScene_View : UIInterface
{
	private DynMainScene_Model model;
	
	void Awake()
	{	
		model = new DynMainScene_Model(this);
		initContext (model);
	}
	
	void Start () {

	}
	public override void back ()
	{
	}
}
