/*
 * Creates and binds its model in Awake; show and hide only call the base class, and back does
 * nothing.
 */
using EZData;
using TorleVan.UI;
using UnityEngine;
public class DynStarmap_View : UIInterface
{
	private DynStarmap_Model model;
	
	void Awake()
	{
		model = new DynStarmap_Model(this);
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
