/*
 * Creates and binds its model in Awake; Start and back do nothing.
 */
using UnityEngine;
using TorleVan.UI;

public class DynDefendEdit_View : UIInterface
{
	private DynDefendEdit_Model model;
	
	void Awake()
	{	
		model = new DynDefendEdit_Model(this);
		initContext (model);
	}
	
	void Start () {
	
	}
	public override void back ()
	{
	}
	
}
