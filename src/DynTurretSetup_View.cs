/*
 * Creates and binds its model in Awake; Start and back do nothing.
 */
using UnityEngine;
using TorleVan.UI;

public class DynTurretSetup_View : UIInterface
{
	private DynTurretSetup_Model model;
	
	void Awake()
	{	
		model = new DynTurretSetup_Model(this);
		initContext (model);
	}
	
	void Start () {
	
	}
	public override void back ()
	{
	}
	
}
