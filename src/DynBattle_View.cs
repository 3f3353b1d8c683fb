/*
 * Creates and binds its model in Awake; Start and back do nothing.
 */
using UnityEngine;
using TorleVan.UI;

public class DynBattle_View : UIInterface
{
	private DynBattle_Model model;
	
	void Awake()
	{	
		model = new DynBattle_Model(this);
		initContext (model);
	}
	
	void Start () {

	}
	public override void back ()
	{
	}
	
}
